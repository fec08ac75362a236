/*
 * Wraps calls from Unity into static Java methods on the current Android activity through JNI.
 * Start must run before any other method, since each call goes through the activity it fetches.
 * NaverLogin stores a callback, and NaverLoginSuccess later fires it with the string it receives.
 */
using UnityEngine;

public class AndroidManager : MonoBehaviour {
	public string strLog = "No Java Log";
	
	AndroidJavaObject curActivity;
    AndroidJavaClass unityClass;
	AndroidJavaObject iapRequestAdapter = null;
	
	public delegate void CallBack_Naver(string i);
	CallBack_Naver NaverCallback;
	
	private static AndroidManager instance = null;
    public static AndroidManager Instance
    {
		get { 
			if(null == instance) {
				// Looked up lazily in the scene; stays null if no AndroidManager exists.
				instance = (AndroidManager) FindObjectOfType(typeof(AndroidManager));
				if(null == instance) {
					
				}
			}
			return instance;
		}
	}
	
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		AndroidJNI.AttachCurrentThread();
		unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    curActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		
		if(curActivity != null)
		{
			curActivity.CallStatic("SetMyContext", curActivity);
		}
	}
	
	public void NaverLogin(CallBack_Naver _call)
	{
		NaverCallback = _call;
		curActivity.CallStatic("NaverLogin");
	}
	
	public void NaverLogout()
	{
		curActivity.CallStatic("NaverLogout");
	}
	
	public void NaverLoginSuccess(string access)
	{
		// Throws if NaverLogin has not stored a callback yet.
		NaverCallback(access);
	}
	
	public void FacebookLogin()
	{
		curActivity.CallStatic("FacebookRegister");
	}
	
	public bool RootCheck()
	{
		return curActivity.CallStatic<bool>("checkRootingDevice");
	}
}
