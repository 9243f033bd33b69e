/*
 * Unity component that, on Start, builds main and sub Firmware objects for version 1 under
 * Application.persistentDataPath and logs whether each one loaded both of its image files.
 */
using UnityEngine;

namespace Core.Lorvovan.Firmware
{
    public class Loader : MonoBehaviour
    {
        public Firmware fMain;
        public Firmware fSub;

        void Start()
        {
            // persistentDataPath is the writable folder Unity gives each application; the images
            // are expected in main/1 and sub/1 under it.
            var nameLocationLocal = Application.persistentDataPath;
            Debug.Log("nameLocationLocal: "+ nameLocationLocal);

            fMain = new Firmware(nameLocationLocal, 1, Firmware.Target.Main);
            fSub = new Firmware(nameLocationLocal, 1, Firmware.Target.Sub);

            // The constructors already loaded once; these calls read the files again to get a
            // result to log.
            bool resultMain = fMain.loadLocalImage();
            bool resultSub = fSub.loadLocalImage();

            if (resultMain == true)
            {
                Debug.Log("[fMain] is loaded");
            }
            else
            {
                Debug.Log("[fMain] is Not loaded");
            }

            if (resultSub == true)
            {
                Debug.Log("[fSub] is loaded");
            }
            else
            {
                Debug.Log("[fSub] is Not loaded");
            }
        }

        void Update()
        {
        }
    }
}
