/*
 * UI event that reports which CustomizationManager customization type was selected. The chosen
 * type is set through the constructor.
 */
using WelbeVel.Events;

public class SelectTypeOfCustomization : UIEvent
{
    public CustomizationManager.TypeOfCustomization TheTypeOfCustomizationSelected;
    public SelectTypeOfCustomization(CustomizationManager.TypeOfCustomization _theTypeOfCustomizationSelected)
    {
        TheTypeOfCustomizationSelected = _theTypeOfCustomizationSelected;
    }
}
