using UnityEngine;

namespace SOLVATOR
{
    /*
     * Hyper Text on Application
     * For example : <a href="http://www.baidu.com">www.baidu.com</a>
     * <a href=...>...</a> just for label
     */
    [AddComponentMenu("GUIWidgets/Hypertext")]
    public class Hypertext : MonoBehaviour
    {
        //define member
        public UILabel m_label;

        /// <summary>
        /// Holds the link under the last click, or null or empty when the click hit plain text.
        /// </summary>
        public string m_curHyperText;


        //function
        void Awake()
        {
            //check label component
            if (m_label == null)
            {
                m_label = this.GetComponent<UILabel>();
            }

            //set collider as prefect match
            this.gameObject.AddMissingComponent<BoxCollider>();

            //let label auto resize collider
            m_label.autoResizeBoxCollider = true;
        }

        /// <summary>
        /// Clicks arrive through the BoxCollider added in Awake.
        /// </summary>
        void OnClick()
        {
            if (m_label != null)
            {
                //get hyper text
                m_curHyperText = m_label.GetUrlAtPosition(UICamera.lastWorldPosition);

                //process it
                if (!string.IsNullOrEmpty(m_curHyperText))
                {
                    // The manager gets only this component, so the URL must be stored in
                    // m_curHyperText before the call.
                    HypertextMng.Instance.processHypertext(this);
                }

            }

        }
    }
}
