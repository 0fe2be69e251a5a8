/*
 * Fades an Image from clear to black and back over totalBlinkTime, using unscaled time so it keeps
 * running while Time.timeScale is zero. Alpha rises over the first half. At the midpoint the image
 * is opaque, objLoading is shown and functionToCall fires once. After that objLoading hides, alpha
 * falls back to zero and the object deactivates.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkerScript : MonoBehaviour
{
    public float totalBlinkTime;

    Image darkImage;
    float timer;
    float halfBlinkTime;
    public GameObject objLoading;

    // Use this for initialization
    void OnEnable()
    { 
        if (darkImage == null)
        {
            darkImage = GetComponent<Image>();
        }

        timer = 0;

        darkImage.color = new Color(0, 0, 0, 0);

        halfBlinkTime = totalBlinkTime / 2;

        if (objLoading != null)
        {
            objLoading.SetActive(false);
        }
    }
    void Start()
    {
        // A near-zero blink time skips the fade: the callback runs at once and the object hides.
        if (totalBlinkTime < 0.001f)
        {
            if (functionToCall != null)
            {
                functionToCall.Invoke();
            }

            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        

        // Start runs only on the first enable, so a later enable skips the fade here.
        if (totalBlinkTime < 0.001f)
        {
            Start();
            return;
        }

        if (timer < halfBlinkTime)
        {
            timer += Time.unscaledDeltaTime;
            // Snapping timer to halfBlinkTime makes this midpoint branch run exactly once per
            // enable, and later frames go to the fade-out branch.
            if (timer >= halfBlinkTime)
            {
                timer = halfBlinkTime;

                if(objLoading != null) 
                {
                    objLoading.SetActive(true);
                }

                darkImage.color = new Color(0, 0, 0, 1);

                if (functionToCall != null)
                {
                    functionToCall.Invoke();
                }
            }
            else
            {
                darkImage.color = new Color(0, 0, 0, Mathf.Lerp(0, 1, timer / halfBlinkTime));
            }
        }
        else
        {

            // objLoading is visible only for the frame between the midpoint and the first fade-out
            // frame.
            if (objLoading != null)
            {
                objLoading.SetActive(false);
            }

            timer += Time.unscaledDeltaTime;
            if (timer > totalBlinkTime)
            {
                timer = totalBlinkTime;
                gameObject.SetActive(false);
            }
            else
            {
                // Example: totalBlinkTime 2 gives halfBlinkTime 1, so at timer 1.5 alpha is
                // Lerp(1, 0, 0.5) = 0.5.
                darkImage.color = new Color(0, 0, 0, Mathf.Lerp(1, 0, (timer - halfBlinkTime) / halfBlinkTime));
            }
        }
    }

    public UnityEngine.Events.UnityEvent functionToCall;
}
