/*
 * Deactivates the attached GameObject when Unity calls Start, hiding it during play.
 */
using UnityEngine;

namespace SweetSugar.Scripts.Integrations
{
    public class DefineHidder : MonoBehaviour
    {
        private void Start()
        {
            gameObject.SetActive(false);
        }
    }
}
