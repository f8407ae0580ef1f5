/*
 * Drives a loading screen: a progress bar, a sliding flag and a rotating tip line, all fed by one
 * progress source set through setProcesser. reset clears the source and, if option.resetProcess is
 * set, the bar; Update then reads the source each frame, maps it into a start-plus-weight slice,
 * and never lets the bar move backwards. The static option and tip list are shared across calls,
 * and loadLoadingTipTable must fill the tip list before any tip can appear. Once the source
 * reports done, Update sends the option's callback message to its target object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace SOLVATOR
{
    [AddComponentMenu("GUISingletons/UILoading")]
    public class UILoading : IBaseUI<UILoading>
    {

        /// <summary>
        /// Settings for the next loading screen; callers fill it through the static
        /// UILoading.option before showing the screen.
        /// </summary>
        public class Option
        {
            public string strType = string.Empty;
            public string strTip = string.Empty;
            public string imgBgName = string.Empty;

            public GameObject callbackObj = null;
            public string callbackFun = string.Empty;
            public object callbackParam = null;

            public bool resetProcess = true;

            /// <summary>
            /// Shared by every Option and by UILoading.Update, so the background and the tip each
            /// change at most once per 10 seconds. -999 lets the first check pass at any time of at
            /// least -989.
            /// </summary>
            public static float lastRandomBackTime = -999;
            public static float lastRandomTipTime = -999;

            public const float RandomBackInterval = 10f;
            public const float RandomTipInterval = 10f;

            /// <summary>
            /// Within an interval the previous imgBgName and strTip are kept. If the tip list is
            /// empty, strTip is cleared but lastRandomTipTime stays unchanged, so the next call
            /// tries again. bNewSetting false clears only the type, callback and resetProcess
            /// fields.
            /// </summary>
            public void reset(bool bNewSetting = true)
            {
                strType = string.Empty;

                if (bNewSetting)
                {
                    if (ConfigUtility.time - lastRandomBackTime >= RandomBackInterval)
                    {
                        lastRandomBackTime = ConfigUtility.time;
                        imgBgName = "white";
                    }
                    if (ConfigUtility.time - lastRandomTipTime >= RandomTipInterval)
                    {
                        if (UILoading.s_listTip.Count > 0)
                        {
                            lastRandomTipTime = ConfigUtility.time;
                            strTip = UILoading.s_listTip[Random.Range(0, UILoading.s_listTip.Count)];
                        }
                        else
                        {
                            strTip = string.Empty;
                        }

                    }
                }

                callbackObj = null;
                callbackFun = string.Empty;
                callbackParam = null;

                resetProcess = true;
            }
        }

        public static List<string> s_listTip = new List<string>();
        public static Option option = new Option();

        /// <summary>
        /// Each line, empty ones included, becomes one tip. A null reader leaves the list empty;
        /// otherwise the reader is closed after reading.
        /// </summary>
        public static void loadLoadingTipTable(StringReader p)
        {
            s_listTip.Clear();

            if (p != null)
            {
                string strLine = p.ReadLine();
                while (strLine != null)
                {
                    s_listTip.Add(strLine);
                    strLine = p.ReadLine();
                }
                p.Close();
            }
        }

        public UISlider m_processBar;
        public UILabel m_tipText;

        public Transform m_flagTrans;
        public AnimationCurve m_flagTransCurve;


        /// <summary>
        /// Keys map bar progress 0..1 to a flag x offset from -260 to 260, e.g. 0.5 gives 0 and
        /// 0.75 falls between 107 and 160.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_flagTransCurve.AddKey(0.000f, -260);
            m_flagTransCurve.AddKey(0.050f, -247);
            m_flagTransCurve.AddKey(0.100f, -217);
            m_flagTransCurve.AddKey(0.150f, -190);
            m_flagTransCurve.AddKey(0.200f, -165);
            m_flagTransCurve.AddKey(0.300f, -110);
            m_flagTransCurve.AddKey(0.400f, -57);
            m_flagTransCurve.AddKey(0.500f, 0);
            m_flagTransCurve.AddKey(0.600f, 54);
            m_flagTransCurve.AddKey(0.700f, 107);
            m_flagTransCurve.AddKey(0.800f, 160);
            m_flagTransCurve.AddKey(0.850f, 188);
            m_flagTransCurve.AddKey(0.900f, 216);
            m_flagTransCurve.AddKey(0.950f, 243);
            m_flagTransCurve.AddKey(1.000f, 260);
        }

        public override void show(object bFromHistory, object param2, object param3)
        {
            base.show(bFromHistory, param2, param3);
        }

        /// <summary>
        /// With option.resetProcess false the bar and its high-water mark keep their values, so a
        /// chained load continues from where the last one stopped.
        /// </summary>
        public override void reset(object bFromHistory, object param2, object param3)
        {
            base.reset(bFromHistory, param2, param3);
            m_done = false;
            m_curWWWProcess = null;
            m_curAsyncProcess = null;
            m_curFloatProcess = 0;
            if(option.resetProcess)
            {
                m_simulateCurUpdateProcess = 0;
                m_processBar.value = 0;
            }
            
          
            
            m_tipText.text = option.strTip;
            m_flagTrans.localPosition = new Vector3(m_flagTransCurve.Evaluate(m_processBar.value),0,0);

            MonoSingleton<AudioMng>.Instance.playBG("loading");
        }

        private bool m_done = false;
        private WWW m_curWWWProcess = null;
        private AsyncOperation m_curAsyncProcess = null;
        private float m_curFloatProcess = 0;
        //drive process
        private float m_startProcess = 0;
        private float m_weightProcess = 0;
        /// <summary>
        /// Highest bar value shown so far.
        /// </summary>
        private float m_simulateCurUpdateProcess = 0;//for avoid process from high back to low.

        /// <summary>
        /// Only bool, WWW, AsyncOperation and float sources are accepted; setting one clears the
        /// others so Update reads exactly one. Other types are only reported, yet start and weight
        /// are still stored.
        /// </summary>
        public void setProcesser(object obj, float start, float weight)
        {
            System.Type t = obj.GetType();

            if (t == typeof(bool))
            {
                m_done = (bool)obj;
                m_curWWWProcess = null;
                m_curAsyncProcess = null;
                m_curFloatProcess = 0;
            }
            else if (t == typeof(WWW))
            {
                m_done = false;
                m_curWWWProcess = (WWW)obj;
                m_curAsyncProcess = null;
                m_curFloatProcess = 0;
            }
            else if (t == typeof(AsyncOperation))
            {
                m_done = false;
                m_curWWWProcess = null;
                m_curAsyncProcess = (AsyncOperation)obj;
                m_curFloatProcess = 0;
            }
            else if (t == typeof(float))
            {
                m_done = false;
                m_curWWWProcess = null;
                m_curAsyncProcess = null;
                m_curFloatProcess = (float)obj;
            }
            else
            {
                d.SGTDebug.Instance.addExceptionMsg("loading unknown process type: " + t.ToString());
            }

            m_startProcess = start;
            m_weightProcess = weight;
        }

        protected override void Update()
        {
            base.Update();

            // The callback is sent on every frame for as long as m_done stays true.
            if (m_done)
            {
                if (option.callbackObj != null)
                {
                    option.callbackObj.SendMessage(option.callbackFun, option.callbackParam, SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                float curProcess = m_curFloatProcess;
                if (m_curWWWProcess != null)
                    curProcess = m_curWWWProcess.progress;
                else if (m_curAsyncProcess != null)
                    curProcess = m_curAsyncProcess.progress;

                // Example: start 0.5, weight 0.3, async progress 0.5 gives 0.65. A lower value,
                // such as a new source starting at 0, is replaced by the stored maximum.
                float updateProcessNumber = m_startProcess + curProcess * m_weightProcess;
                if (updateProcessNumber < m_simulateCurUpdateProcess)
                {
                    updateProcessNumber = m_simulateCurUpdateProcess;
                }
                else
                {
                    m_simulateCurUpdateProcess = updateProcessNumber;
                }

                m_processBar.value = m_simulateCurUpdateProcess;
                // Uses the same shared timer as Option.reset, so a tip picked there also delays
                // this rotation.
                if (ConfigUtility.time - Option.lastRandomTipTime >= Option.RandomTipInterval && UILoading.s_listTip.Count > 0)
                {
                    Option.lastRandomTipTime = ConfigUtility.time;
                    option.strTip = UILoading.s_listTip[Random.Range(0, UILoading.s_listTip.Count)];
                    m_tipText.text = option.strTip;
                }
                m_flagTrans.localPosition = new Vector3(m_flagTransCurve.Evaluate(m_processBar.value), 0, 0);
            }
        }
    }
}
