using UnityEngine;

namespace EldeTo.Purchase
{
    /// <summary>
    /// The services' own shop panel; it reports purchase errors itself while open.
    /// </summary>
    public class PurchasePanel : MonoBehaviour
    {
        public static bool IsOpen
        {
            get { return FindObjectOfType<PurchasePanel>() != null; }
        }
    }
}
