using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System;

public class AppController : MonoBehaviour
{
    public static AppController controller;
	public static bool phone;
	public static bool tablet;
	public static string platform;
	public static string assetBundlePath;

	private DeviceOrientation orientation;
	public Sprite[] images;

    void Awake()
	{
		controller = this;

		//Launch info
		string version = PlayerPrefs.GetString("version");

		if (version == null || version.Length == 0) //First Launch
		{
			PlayerPrefs.SetString("version", Application.version);

			DateTime now = DateTime.Now;
			string currentDate = now.ToString ("yyyy/MM/dd");
           
			PlayerPrefs.SetString("install_date", currentDate);
            
			UnityEngine.Debug.Log("First launch of v" + Application.version);
		}
		else if (!version.Equals(Application.version)) //Updated
		{
			PlayerPrefs.SetString("version", Application.version);

			UnityEngine.Debug.Log("App updated to v" + Application.version);
		}
		else //Normal Launch
		{
            UnityEngine.Debug.Log("App launched: v" + version);
		}


		//Set Platform
		platform = string.Empty;

		#if UNITY_IOS
		platform = "iOS";
		#elif UNITY_ANDROID
		platform = "Android";
		#endif

		assetBundlePath = Application.streamingAssetsPath + "/AssetBundles/" + platform + "/";


		//Device Type - Calculate approxmimate screen size
		float dpi = Screen.dpi; //Not supported on Desktop and older platforms - NOT ACCURATE!

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics");
		currentActivity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", metrics);
		dpi = (metrics.Get<float>("xdpi") + metrics.Get<float>("ydpi")) * 0.5f;

		float diagonalScreenPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
		float diagonalInches = diagonalScreenPixels / dpi;

        GameObject canvas = GameObject.Find("Canvas");
        CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();

		if (diagonalInches >= 7.5f) //tablet
		{
			phone = false;
			tablet = true;
            scaler.referenceResolution = new Vector2(1024, 768);
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
		}
		else //phone
		{
			phone = true;
			tablet = false;
            scaler.referenceResolution = new Vector2(400, 600);
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
		}
	}

	void Update()
	{
		//Detect Device Orientation
		if (orientation != Input.deviceOrientation)
		{
			orientation = Input.deviceOrientation;

			if (CanvasController.controller.contentPanel.IsVisible() && tablet)
			{
                float canvasWidth = Screen.width / CanvasController.controller.GetScaleFactor();
                CameraController.SetCameraViewportRect(new Rect { size = new Vector2((canvasWidth - 352.0f)/canvasWidth, 1) });
			}
		}
	}

    public void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
            return;
    }

    //For mobile
    public static bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public static void TakeScreenshot()
    {
        Application.CaptureScreenshot("Screenshot.png");
    }

    public void TESTScreenshot()
    {
		UnityEngine.Debug.Log ("Take screenshot...");

        if (platform == "iOS") //StartCoroutine freezes on iOS
        {
            Alert.ShowAlert("Screenshot", "Disabled for iOS");
            return;
        }

        string path = Application.persistentDataPath + "/Screenshot.png";
        UnityEngine.Debug.Log(path);

        if (File.Exists(path)) //Delete previous screenshot
        {
            UnityEngine.Debug.Log("Delete previous screenshot");
            File.Delete(path);
        }

        //Turn off low detail
        foreach (AnatomyObjectGroup group in AnatomyController.controller.groupList)
        {
            group.SetLowDetail(false);
        }

        StartCoroutine("TESTScreenshotCoroutine", path);
    }

    IEnumerator TESTScreenshotCoroutine(string path)
    {
        yield return new WaitForEndOfFrame();

        TakeScreenshot();
        
        int waitCount = 0;
        while (!File.Exists(path) && waitCount < 300) //Sometimes screenshot takes longer - wait until it finishes
        {
            waitCount++;
            yield return null;
        }
        
        if (File.Exists(path)) //Nothing to share if the screenshot never came
            ShareImage(path, "LordeVel Screenshot", "LordeVel Screenshot", string.Empty);
        AnatomyController.controller.UpdateLOD();
    }

    public static void ShareImage(string imageFileName, string subject, string title, string message)
    {
        UnityEngine.Debug.Log("Share image...");

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);

        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imageFileName);
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("fromFile", fileObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
