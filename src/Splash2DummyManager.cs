/*
 * Second splash screen: picks a logo sprite by platform, fades a black overlay out, holds briefly,
 * fades it back in, then loads the Dummy scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash2DummyManager : MonoBehaviour
{
    public UISprite blacksprite;
    public UISprite logosprite;

    private bool delay;
    private float time;
    private float speed = 1.5f;

    void Awake()
    {
        switch (DataBase.Instance.selectPlatform)
        {
            case TYPE_PLATFORM.ONESTORE:
            case TYPE_PLATFORM.GOOGLE:
            case TYPE_PLATFORM.APPLE:
                logosprite.spriteName = "lorvivel";
                break;
            case TYPE_PLATFORM.BAZZAR:
                logosprite.spriteName = "calririx";
                break;
        }

        logosprite.MakePixelPerfect();
    }

    // Use this for initialization
    void Start()
    {
        Time.timeScale = 1.0f;
        blacksprite.alpha = 1.0f;
    }

    // Update is called once per frame
    void Update()
    {
        if (!delay)
        {
            // At speed 1.5 the overlay goes from alpha 1 to 0 in about 0.67 seconds; after the
            // sign flip, this same line raises the alpha instead.
            blacksprite.alpha -= speed * Time.deltaTime;
            if (speed > 0 && blacksprite.alpha <= 0)
            {
                delay = true;
                speed *= -1;
            }

            if (speed < 0 && blacksprite.alpha >= 1.0f)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Dummy");
            }
        }
        else
        {
            time += Time.deltaTime;
            // The 0.2-second hold happens only once, because afterwards speed is negative and
            // delay is never set again.
            if (time >= 0.2f)
            {
                delay = false;
            }
        }
    }
}
