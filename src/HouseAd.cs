/*
 * A button that downloads an ad banner and, when clicked, asks for the banner's target link and
 * opens it. StartAds starts loadbanner once while the object is active; that coroutine reads a
 * delimited response, keeps its second field as the link request and loads the image named by the
 * third into a RawImage sized to the banner dimensions. A click runs OpenGameInBanner, which does
 * nothing until bannerurl is set and opens the returned text only if it is an absolute http, https
 * or market URI.
 */
using UnityEngine;
using System.Collections;
using WelbeVel.Events;
using Bus_UI;
using UnityEngine.UI;
using System;

public class HouseAd : OverrideButton  
{

    [SerializeField]
    private int banner_width = 300;
	[SerializeField]
    private int banner_height = 250;
	private Texture2D bannerimg;
	private bool shownAd;
	private string  bannerurl = string.Empty;
	
		public void StartAds ()
		{
			if (!shownAd)
			{
				// Marked as shown only when the load starts, so a call while inactive can be repeated.
				shownAd = gameObject.activeSelf;
				if (gameObject.activeSelf)
					StartCoroutine (loadbanner ());
			}
		}
   
    #region Overrides

    protected override void ButtonClick()
    {
		base.ButtonClick ();
        StartCoroutine(OpenGameInBanner());
    }

    #endregion

    #region Private Methods

	IEnumerator loadbanner ()
	{
		WWW www = new WWW ("http://mads.welbevel.com/md.request.php?s=YOUR_SITE_ID&o=YOUR_DEVICE_ID&rt=android_app&u=Mozilla&o2=null&t=0&connection_type=null&listads=&c.mraid=1&sdk=banner&u_wv=MozillaAndroid");
		yield return www;
		// For a response shaped a-vg-b-vg-c, arr is [a, b, c], so b becomes bannerurl and c is
		// downloaded as the image; fewer than three parts is only logged.
		string[] arr = www.text.Split (new string[]{ "-vg-" }, StringSplitOptions.None);
		if (arr.Length > 2) {
			bannerurl = arr [1];
			www = new WWW (arr [2]);
			bannerimg = new Texture2D (banner_width, banner_height, TextureFormat.RGB24, false);

			yield return www;
			www.LoadImageIntoTexture (bannerimg);
			RawImage uiTexture = gameObject.GetComponent<RawImage> ();
			if (uiTexture == null) {
				uiTexture = gameObject.AddComponent<RawImage> ();
			}
			RectTransform rectangle = gameObject.GetComponent<RectTransform> ();
			if (rectangle != null) {
				rectangle.sizeDelta = new Vector2 (banner_width, banner_height);
			}

			uiTexture.texture = bannerimg;

		} else
			Debug.LogError ("Wrong www.text returned, www text = " + www.text);
	}

	IEnumerator OpenGameInBanner ()
	{
		if (bannerurl != string.Empty) {
			WWW www = new WWW (bannerurl + "&givelink=1");
			yield return www;
			string link = www.text != null ? www.text.Trim () : string.Empty;
			if (IsStoreOrWebLink (link))
				Application.OpenURL (link);  
			else
				Debug.LogError ("Wrong link returned, www text = " + www.text);
		}       
	}

	private static bool IsStoreOrWebLink (string link)
	{
		Uri uri;
		if (!Uri.TryCreate (link, UriKind.Absolute, out uri))
			return false;
		string scheme = uri.Scheme.ToLowerInvariant ();
		return scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps || scheme == "market";
	}

    #endregion
}
