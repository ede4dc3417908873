/*
 * Game event that carries the money total from before and after a change, so listeners can compare
 * the two.
 */
using WelbeVel.Events;

namespace Bus_UI
{
    public class ChangeMoneyEvent : GameEvent
    {
        public int OldMoney;
        public int NewMoney;
        public ChangeMoneyEvent(int _oldMoney, int _newMoney)
        {
            OldMoney = _oldMoney;
            NewMoney = _newMoney;
        }
    }
}
