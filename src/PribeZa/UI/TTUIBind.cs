/*
 * Assigns Unity's Resources.Load as TTUIPage's synchronous UI loader, only on the first Bind call,
 * tracked by a static flag.
 */
using UnityEngine;    
using UnityEngine.UI;

namespace PribeZa.UI
{
    public class TTUIBind : MonoBehaviour
    {    
        private static bool isBind = false;
        public static void Bind()
        {
            if(!isBind)
            {
                isBind = true;    
                TTUIPage.delegateSyncLoadUI = Resources.Load;
            }
        }    
    }}
