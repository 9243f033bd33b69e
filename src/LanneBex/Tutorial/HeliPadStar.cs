/*
 * Star pickup. Start spawns a hidden effect from Resources just below the star. The first
 * collision hides the star, shows the effect and fires gainStarAction, and two seconds later both
 * the effect and the star are deactivated.
 */
using UnityEngine;
using System;

namespace LanneBex.Tutorial 
{
    public class HeliPadStar : MonoBehaviour
    {
        public Action       gainStarAction;

        /// <summary>
        /// Must be set through SetParent before Start runs, or the effect is created with no
        /// parent.
        /// </summary>
        Transform parentTrans;
        GameObject StarEffect;
        bool isEnabled;

        // Use this for initialization
        void Start() 
        {
            isEnabled = true;



                StarEffect = Instantiate( Resources.Load("Tutorial/GoldStar_Effect")) as GameObject;
                StarEffect.transform.parent = parentTrans;
                
                
                StarEffect.transform.position = new Vector3(transform.position.x, transform.position.y - 0.1f, transform.position.z);
                StarEffect.transform.localScale = new Vector3(1, 1, 1);
                StarEffect.SetActive(false);
        }

        void DestroyEffect()
        {
            StarEffect.SetActive(false);
            this.gameObject.SetActive(false);
        }

        public bool IsEnable()
        {
            return isEnabled;
        }

        void OnCollisionEnter(Collision other)
        {
            // Turning off the renderer and collider stops a second collision from firing the
            // action again. From here on IsEnable reports false.
            isEnabled = false;
            GetComponent<MeshRenderer>().enabled = false;
            GetComponent<BoxCollider>().enabled = false;
            StarEffect.SetActive(true);
            

            Invoke("DestroyEffect", 2.0f);
            if (gainStarAction != null)
            {
                gainStarAction();
            }
        }

        public void SetParent( Transform trans )
        {
            parentTrans = trans;
        }



    }
}
