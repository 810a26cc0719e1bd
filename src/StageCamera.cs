/*
 * Fits the camera viewport to the aspectX:aspectY ratio (640:1136 by default) with centred bars,
 * and shakes the camera vertically outside tutorials, restoring its starting height afterwards.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class StageCamera : MonoBehaviour
{
	public MobileBloom bloom;
    public float aspectX = 640;
    public float aspectY = 1136;
    float defaultY;

    StageTutorial stageTutorial;

    // Use this for initialization
    void Awake()
    {
        var camera = GetComponent<Camera>();
        var rect = calcAspect(aspectX, aspectY);
        camera.rect = rect;

        bloom = GetComponent<MobileBloom>();
        defaultY = transform.position.y;

        stageTutorial = SingletonMonoBehaviour<StageTutorial>.Instance;
    }

    /// <summary>
    /// アスペクト比から作成されるCameraをViewport座標で返します
    /// </summary>
    public Rect calcAspect ( float width, float height )
    {
        float wanted = width / height;
        float current = (float)Screen.width / (float)Screen.height;
        // A value below 1 means the screen is relatively taller, so the viewport keeps full width
        // and gets a reduced height centred vertically; otherwise the width shrinks. For example,
        // a 1536×2048 screen gives value 1.331, so width 0.751 and x 0.124.
        float value = current / wanted;
        Rect rect = new Rect( 0f, 0f, 1.0f, 1.0f );
        if( 1.0f > value )
        {
            rect.x = 0;
            rect.y = ( 1.0f - value ) / 2.0f;
            rect.width = 1.0f;
            rect.height = value;
        }
        else
        {
            float y = 1.0f / value;
            rect.x = ( 1.0f - y ) / 2.0f;
            rect.y = 0;
            rect.width = y;
            rect.height = 1.0f;
        }

        return rect;
    }

    public void ShakeCamera(float delay, float pow, float duration)
    {
        if (this.stageTutorial.IsTutorial)
        {
            return;
        }

        // pow is scaled by 0.01, so pow 5 shakes by 0.05 units on y; the completion handler sets y
        // back to the height saved in Awake.
        iTween.ShakePosition(gameObject, iTween.Hash("y", pow * 0.01f, "delay", delay, "time", duration, "oncomplete", "ShakeCompleteHandler"));
    }

    private void ShakeCompleteHandler()
    {
        transform.position = new Vector3(transform.position.x, defaultY, transform.position.z);
    }

    public void BloomCamera(float delay, float pow, float duration, Color color)
    {
    }

    private void BloomStartHandler()
    {
        // GetComponent returned null in Awake when no MobileBloom is attached, so each bloom
        // handler checks first.
        if (bloom)
        {
            bloom.SetActive(true);
        }
    }

    private void BloomUpdateHandler(float value)
    {
        if (bloom)
        {
            bloom.intensity = value;
        }
    }

    private void BloomCompleteHandler()
    {
        if (bloom)
        {
            bloom.SetActive(false);
        }
    }
}
