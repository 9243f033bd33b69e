using UnityEngine;
using System.Collections;

namespace LanneBex.Tutorial 
{
    public class HeliPoint : MonoBehaviour
    {

        TutorialMain m_Tutorial;

        // Use this for initialization
        void Start()
        {
            StartCoroutine(WaitLoadScene());
        }

        /// <summary>
        /// Polls every 0.1 s until the scene load finishes, because the Tutorial UI it looks up
        /// does not exist before that.
        /// </summary>
        IEnumerator WaitLoadScene()
        {
            for (; ; )
            {
                yield return new WaitForSeconds(0.1f);
                if (Global.GlobalInstance.Instance.IsSceneLoadComplete == true)
                    break;
            }

            m_Tutorial = GameObject.Find("UI Root").transform.FindChild("Tutorial(Clone)").GetComponent<TutorialMain>();

        }

        /// <summary>
        /// A contact before the lookup finishes (m_Tutorial still null) is not reported: the
        /// scene is still loading, so it is no landing.
        /// </summary>
        void OnCollisionEnter(Collision collision)
        {
            if (m_Tutorial != null)
                m_Tutorial.DroneLanding(true);
        }


        void OnCollisionExit(Collision collision)
        {
            // Pairs with the touchdown report so the tutorial knows when the drone has lifted off
            // this point.
            if (m_Tutorial != null)
                m_Tutorial.DroneLanding(false);
        }

     


    }
}
