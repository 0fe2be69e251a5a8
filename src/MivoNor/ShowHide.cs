/*
 * Every frame, shows two buttons while any listed menu is active and hides all four when none is;
 * the Y and X buttons are only ever hidden here.
 */
using UnityEngine;

namespace MivoNor
{
    public class ShowHide : MonoBehaviour
    {
        public GameObject[] menu;
        public GameObject btn1;
        public GameObject btn2;
        public GameObject btnY;
        public GameObject btnX;
        bool anyMenuOpen;

        void Update()
        {
            // The flag is rebuilt every frame, and null menu entries are skipped.
            anyMenuOpen = false;
            foreach (var item in menu)
            {
                if (item != null)
                {
                    if (item.activeSelf == true)
                    {
                        anyMenuOpen = true;
                    }
                }
            }
            if (anyMenuOpen == true)
            {
                // activeSelf is checked first so SetActive runs only when the state changes.
                if (btn1.activeSelf == false) btn1.SetActive(true);
                if (btn2.activeSelf == false) btn2.SetActive(true);
            }
            else
            {
                if (btn1.activeSelf == true) btn1.SetActive(false);
                if (btn2.activeSelf == true) btn2.SetActive(false);
                if (btnY.activeSelf == true) btnY.SetActive(false);
                if (btnX.activeSelf == true) btnX.SetActive(false);
            }
        }
    }
}
