/*
 * A clickable image in a MainSwitcher group. A click makes the parent reset every sibling to its
 * default sprite and give this image a random sprite, then sets the player's stance to
 * tupeToBattlemMen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class ImageSwitcher : MonoBehaviour {

    public Sprite[] sprites;
    public Sprite defaultSprite;
    public int tupeToBattlemMen; 
    private Image myImage;
	private MainSwitcher mainSwitch;
    private bool pushing = false;

    void Start()
    {
        if (myImage == null)
            myImage = GetComponent<Image>();
        mainSwitch = GetComponentInParent<MainSwitcher>();
    }

    public void OnClick()
    {
        mainSwitch.SwitchTo(this);
        BattleManager.Instance.PlayerChangeStance(tupeToBattlemMen);
    }

    public void PushDown(bool push)
    {
    }

    public void Switch()
    {
        // The Image is fetched here as well because the parent's OnEnable can call this method
        // before Start has run.
        if(myImage == null)
            myImage = GetComponent<Image>();
        // The sprites are shuffled by random keys and the first non-default one is taken, so
        // sprites needs at least one entry unlike defaultSprite or First throws.
        myImage.sprite = sprites.OrderBy(random => Random.Range(0.0f, 1.0f))
      .First(p => p != defaultSprite);
    }

    public void Default(){
        if (myImage == null)
            myImage = GetComponent<Image>();
        myImage.sprite = defaultSprite;
    }
}
