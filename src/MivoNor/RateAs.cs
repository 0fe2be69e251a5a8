/*
 * Shows a five-star rating row and acts on a tap: stars up to the chosen count turn on and the
 * rest turn off. Low ratings open a mail draft addressed according to the app's company name, and
 * high ratings open a store page for the bundle identifier. One company name sends every rating to
 * a different store page instead. Disabling the object turns all stars back off.
 */
using UnityEngine;

namespace MivoNor
{
    public class RateAs : MonoBehaviour
    {
        /// <summary>
        /// Parallel arrays indexed 0 to 4, holding an on object and an off object for each star;
        /// both need at least five entries.
        /// </summary>
        public GameObject[] starsOn;
        public GameObject[] starsOff;

        void OnDisable()
        {
            for (int i = 0; i < 5; i++)
            {
                starsOn[i].SetActive(false);
                starsOff[i].SetActive(true);
            }
        }

        void Awake()
        {
        }

        /// <summary>
        /// Maps the lowercased, trimmed company name to a feedback mail address; any name not
        /// listed gives an empty string.
        /// </summary>
        private string GetEmail()
        {
            string companyName = Application.companyName.ToLower().Trim();
            switch (companyName)
            {
                case "dorsatix":
                    {
                        companyName = "feedback01@mail.example";
                        break;
                    }
                case "talnedex":
                    {
                        companyName = "feedback02@mail.example";
                        break;
                    }
                case "talnelor":
                    {
                        companyName = "feedback03@mail.example";
                        break;
                    }
                case "dalbevex":
                    {
                        companyName = "feedback04@mail.example";
                        break;
                    }
                case "fensazo":
                    {
                        companyName = "feedback05@mail.example";
                        break;
                    }
                case "zendevex":
                    {
                        companyName = "feedback06@mail.example";
                        break;
                    }
                case "briberio":
                    {
                        companyName = "feedback07@mail.example";
                        break;
                    }
                case "lanridor":
                    {
                        companyName = "feedback08@mail.example";
                        break;
                    }
                case "norrotec":
                    {
                        companyName = "feedback09@mail.example";
                        break;
                    }
                case "fenvivo":
                    {
                        companyName = "feedback10@mail.example";
                        break;
                    }
                case "valdatix":
                    {
                        companyName = "feedback11@mail.example";
                        break;
                    }
                case "galnonor":
                    {
                        companyName = "feedback12@mail.example";
                        break;
                    }
                case "torsavia":
                    {
                        companyName = "feedback13@mail.example";
                        break;
                    }
                case "branotor":
                    {
                        companyName = "feedback14@mail.example";
                        break;
                    }
                case "ixsaro":
                    {
                        companyName = "feedback15@mail.example";
                        break;
                    }
                case "melleto":
                    {
                        companyName = "feedback16@mail.example";
                        break;
                    }
                case "calrolor":
                    {
                        companyName = "feedback17@mail.example";
                        break;
                    }
                default:
                    {
                        companyName = string.Empty;
                        break;
                    }
            }
            return companyName;
        }

        /// <summary>
        /// n is the number of lit stars, 0 to 5; for n 3, indices 0 to 2 turn on and indices 3 and
        /// 4 turn off.
        /// </summary>
        public void RateAsButton(int n)
        {
            for (int i = 0; i < n; i++)
            {
                starsOn[i].SetActive(true);
                starsOff[i].SetActive(false);
            }
            for (int i = n; i < 5; i++)
            {
                starsOn[i].SetActive(false);
                starsOff[i].SetActive(true);
            }
            // This comparison is exact and case-sensitive, unlike the lowercased match in
            // GetEmail.
            if (Application.companyName != "ValnoNix")
            {
                // Ratings below 4 open a mail draft with the product name as subject and the
                // rating in the body; 4 and 5 go to the store page.
                if (n < 4)
                    Application.OpenURL("mailto:" + GetEmail() + "?subject=" + Application.productName + "&body=I rate this game at " + n);
                else
                    Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
            }
            else Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=" + Application.bundleIdentifier);
        }
    }
}
