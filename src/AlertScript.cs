/*
 * Plays a one-shot alert on a UI Text. Each enable starts it white at half scale and grows it to
 * full scale over timeToScale seconds. It then fades the alpha to zero over timeToFade seconds and
 * deactivates the object. Any deactivation fires the onDisable event.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertScript : MonoBehaviour
{
    public float timeToScale;
    public float timeToFade;

    Vector3 initialScale;
    Vector3 targetScale;

    float timer;

    Text myText;

    // Use this for initialization
    void OnEnable()
    {
        timer = 0;

        initialScale = new Vector3(0.5f, 0.5f, 1);
        targetScale = new Vector3(1, 1, 1);

        transform.localScale = initialScale;

        myText = GetComponent<Text>();
        myText.color = Color.white;
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < timeToScale)
        {
            timer += Time.deltaTime;
            if (timer > timeToScale)
            {
                // Clamping lands the last growth frame exactly on targetScale, and the next frame
                // enters the fade branch.
                timer = timeToScale;
            }

            transform.localScale = Vector3.Lerp(initialScale, targetScale, timer / timeToScale);
        }
        else
        {

            timer += Time.deltaTime;

            if (timer > timeToScale + timeToFade)
            {
                timer = timeToScale + timeToFade;
                gameObject.SetActive(false);
            }

            myText.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, (timer - timeToScale) / timeToFade));
        }
    }

    public UnityEngine.Events.UnityEvent onDisable;
    void OnDisable()
    {
        onDisable.Invoke();
    }
}
