/*
 * Pulses an Image's alpha while keeping its RGB. Each enable starts at alpha 0, rises to 1 at half
 * of totalTime and falls back to 0. After that it restarts if loop is set and otherwise
 * deactivates.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkingIndicator : MonoBehaviour
{
    private Image targetImage;
    private float rgbR;
    private float rgbG;
    private float rgbB;

    private float alpha;
    private float timer;
    private float halfTime;
    public float totalTime;
    public bool loop=false;
    void OnEnable()
    {
        if (targetImage == null)
        {
            targetImage = GetComponent<Image>();
        }

        // RGB is read on every enable, so a color set while the object was disabled is kept and
        // only alpha animates.
        rgbR = targetImage.color.r;
        rgbG = targetImage.color.g;
        rgbB = targetImage.color.b;

        alpha = 0;
        timer = 0;
        halfTime = totalTime * 0.5f;
        targetImage.color = new Color(rgbR, rgbG, rgbB, alpha);
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;

        if (timer < halfTime)
        {
            alpha = Mathf.Lerp(0, 1, timer / halfTime);
            targetImage.color = new Color(rgbR, rgbG, rgbB, alpha);
        }
        else if (timer < totalTime)
        {
            alpha = Mathf.Lerp(1, 0, (timer - halfTime) / halfTime);
            targetImage.color = new Color(rgbR, rgbG, rgbB, alpha);
        }
        else
        {
            if (loop)
            {
                // Resetting to zero drops any time past totalTime, so each cycle starts over from
                // the beginning.
                timer = 0;
            }
            else
            {
                gameObject.SetActive(false);
            }
            
        }
    }
}
