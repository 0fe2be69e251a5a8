/*
 * Plays a star animation with a random variant id from 0 to 5, a random speed and a delay of up to
 * 0.6 seconds before enabling the Animator.
 */
using UnityEngine;

public class randomStarAnim : MonoBehaviour
{
    private Animator anim;
    private float delay = 0;

    private void Start()
    {
        anim = GetComponent<Animator>();
        anim.SetInteger("id", Random.Range(0, 6));
        anim.speed = Random.Range(0.8f, 1.3f);
        delay = Random.Range(0f, 0.6f);
    }

    void Update()
    {
        if (delay > 0)
        {
            delay -= Time.deltaTime;
        } else
        {
            if (!anim.enabled)
            {
                anim.enabled = true;
            }
        }
    }
}
