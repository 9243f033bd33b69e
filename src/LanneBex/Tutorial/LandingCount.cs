/*
 * EffOne, EffTwo and EffThree each play the UIPlaySound on one of the three count objects. Success
 * plays this object's own sound and then deactivates it.
 */
using UnityEngine;

namespace LanneBex.Tutorial 
{
    public class LandingCount : MonoBehaviour
    {
        public GameObject m_One;
        public GameObject m_Two;
        public GameObject m_Three;
        
        public void Success()
        {
            this.GetComponent<UIPlaySound>().Play();
            this.gameObject.SetActive(false);
        }

        public void EffOne()
        {
            m_One.GetComponent<UIPlaySound>().Play();
        }

        public void EffTwo()
        {
            m_Two.GetComponent<UIPlaySound>().Play();
        }

        public void EffThree()
        {
            m_Three.GetComponent<UIPlaySound>().Play();
        }

    }
}
