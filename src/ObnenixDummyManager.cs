using UnityEngine;

public class ObnenixDummyManager : MonoBehaviour
{

    // 동영상 종료 체크용
    bool isPlayMovie = false;

    // Use this for initialization
    void Awake ()
    {
        // 동영상 출력 시작
        isPlayMovie = true;
        // The movie blocks while it plays; the app pauses and resumes around it.
        Handheld.PlayFullScreenMovie("Kakaogame.mp4", Color.clear, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.Fill);
	}


    void OnApplicationPause(bool pauseStatus)
    {
        // Resuming reports pauseStatus false, which Update takes as the movie having ended.
        isPlayMovie = pauseStatus;
    }

    void Update ()
    {
        // 동영상 출력 후 Dummy 씬으로 이동
        if (isPlayMovie == false)
        {
            // Set first so the Dummy scene is requested only once.
            isPlayMovie = true;
            UnityEngine.SceneManagement.SceneManager.LoadScene("Dummy");
        }
    }
}
