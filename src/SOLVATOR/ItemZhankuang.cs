/*
 * Shows one row of a bracket-match history: both players' name, level, power, three portraits with
 * remaining-HP bars and a win or loss badge, or a single notice when the player had no opponent.
 * dynamicCreate is the usual entry point; it clones the prefab, places it with setParent, fills it
 * with setData and stores the click target. A click then reports this item back through
 * SendMessage to that target.
 */
using UnityEngine;

namespace SOLVATOR
{
	/// <summary>
	/// The item hides itself when it first wakes, so the caller decides when a row becomes visible.
	/// </summary>
	[AddComponentMenu("GUIWidgets/ItemZhankuang")]
	public class ItemZhankuang : MonoBehaviour {

		public Transform cacheTrans;

		public UILabel m_recordName;

		public GameObject m_objMyInfo;
		public GameObject m_objEnemyInfo;
		public UILabel m_txtWarn;
		public GameObject m_objVS;
		public GameObject m_panelWCReward;

	    public UILabel m_myName;
	    public UILabel m_myLv;
	    public UILabel m_myPower;
		public UIButton m_myVoc1;
		public UIButton m_myVoc2;
		public UIButton m_myVoc3;
		public UISprite m_myVoc1HP;
		public UISprite m_myVoc2HP;
		public UISprite m_myVoc3HP;
		public UISprite m_myVsResult;
		
	    public UILabel m_enemyName;
	    public UILabel m_enemyLv;
	    public UILabel m_enemyPower;
		public UIButton m_enemyVoc1;
		public UIButton m_enemyVoc2;
		public UIButton m_enemyVoc3;
		public UISprite m_enemyVoc1HP;
		public UISprite m_enemyVoc2HP;
		public UISprite m_enemyVoc3HP;
		public UISprite m_enemyVsResult;

		/// <summary>
		/// Target and method name for OnClick; when callBackObj is null, clicks are ignored.
		/// </summary>
		public GameObject callBackObj;
		public string callBackFun;

		/// <summary>
		/// Sets up the callback fields last, so a click is only routed once the row is filled.
		/// </summary>
		public static ItemZhankuang dynamicCreate(WCRecord record,int parentID,bool useDragScrollView,Transform parentTrans,GameObject callbackObj = null,string callBackFun = "")
		{
			ItemZhankuang iz = IBaseUIShareData.cloneUIPrefab("ItemZhankuang").GetComponent<ItemZhankuang>();
			iz.setParent(parentID, useDragScrollView, parentTrans,Vector3.zero,Vector3.one);
			iz.setData(record);
			iz.callBackObj = callbackObj;
			iz.callBackFun = callBackFun;
			return iz;
		}

		void Awake()
		{
			gameObject.SetActive (false);
		}

		/// <summary>
		/// Removes any existing UIDragScrollView and adds a new one only when asked, so a reused
		/// row with useDragScrollView false ends up with none.
		/// </summary>
		public void setParent(int parentID, bool useDragScrollView,Transform parentTrans,Vector3 position,Vector3 localSc)
		{
			var sc = gameObject.GetComponent<UIDragScrollView>();
			if( sc !=null)
			{
				Destroy(sc);
			}
			cacheTrans.parent = parentTrans;
			cacheTrans.localPosition = position;
			cacheTrans.localScale = localSc;
			if (useDragScrollView)
			{
				gameObject.AddComponent<UIDragScrollView>();
			}
		}

		/// <summary>
		/// Fills the row from record, choosing one of three layouts: all hidden, bye notice, or
		/// full match.
		/// </summary>
		public void setData(WCRecord record)
		{
			// A missing record or missing own side hides every part, including the notice, and
			// leaves the round title untouched.
			if (record == null || record.me == null)
			{
				m_objMyInfo.gameObject.SetActive(false);
				m_objEnemyInfo.gameObject.SetActive(false);
				m_objVS.gameObject.SetActive(false);
				m_txtWarn.gameObject.SetActive(false);
				return;
			}
			// No enemy means a bye, so only the notice is shown; the round title is not rewritten
			// here.
			if(record.enemy == null)
			{
				m_objMyInfo.gameObject.SetActive(false);
				m_objEnemyInfo.gameObject.SetActive(false);
				m_objVS.gameObject.SetActive(false);
				m_txtWarn.gameObject.SetActive(true);
				m_txtWarn.text = "恭喜你直接晋级";
			}
			else
			{
				m_objMyInfo.gameObject.SetActive(true);
				m_objEnemyInfo.gameObject.SetActive(true);
				m_objVS.gameObject.SetActive(true);
				m_txtWarn.gameObject.SetActive(false);

				WCVSInfo meData = record.me;
				WCVSInfo enemyData = record.enemy;

				// Only the values 2, 4, 8 and 16 get their own round label; any other value, such
				// as 32, falls to the default label.
				string strRound = string.Empty;
				switch(record.round)
				{
				case 2:
					strRound = "决赛";
					break;
				case 4:
					strRound = "半决赛";
					break;
				case 8:
					strRound = "8强赛";
					break;
				case 16:
					strRound = "16强赛";
					break;
				default:
					strRound = "初赛";
					break;
				}

				// The bracketed hex prefix is an NGUI colour tag for the round title.
				m_recordName.text = "[FF7F50]" + strRound;
				
				m_myName.text = meData.name;
				m_myLv.text = string.Format("Lv.{0}", meData.lv);
				m_myPower.text = string.Format("战力 {0}", meData.power);
				// photos is read at indexes 0 to 2, so each side needs at least three entries.
				ConfigUtility.A(m_myVoc1,meData.photos[0], meData.photos[0],meData.photos[0],meData.photos[0]);
				ConfigUtility.A(m_myVoc2,meData.photos[1], meData.photos[1],meData.photos[1],meData.photos[1]);
				ConfigUtility.A(m_myVoc3,meData.photos[2], meData.photos[2],meData.photos[2],meData.photos[2]);
				// HP values are divided by 100, so a value of 35 gives a bar filled to 0.35 and
				// 100 gives a full bar.
				m_myVoc1HP.fillAmount = meData.hpRemain / 100f;
				m_myVoc2HP.fillAmount = meData.hpRemain2 / 100f;
				m_myVoc3HP.fillAmount = meData.hpRemain3 / 100f;
				// A side counts as the winner when any of its three HP values is non-zero; 0, 0,
				// 35 shows the win sprite, and only 0, 0, 0 shows the loss sprite.
				m_myVsResult.spriteName = (meData.hpRemain != 0 || meData.hpRemain2 != 0 || meData.hpRemain3 != 0) ? "shengli" : "shibai"; 


				m_enemyName.text = enemyData.name;
				m_enemyLv.text = string.Format("Lv.{0}", enemyData.lv);
				m_enemyPower.text = string.Format("战力 {0}", enemyData.power);
				ConfigUtility.A(m_enemyVoc1,enemyData.photos[0], enemyData.photos[0],enemyData.photos[0],enemyData.photos[0]);
				ConfigUtility.A(m_enemyVoc2,enemyData.photos[1], enemyData.photos[1],enemyData.photos[1],enemyData.photos[1]);
				ConfigUtility.A(m_enemyVoc3,enemyData.photos[2], enemyData.photos[2],enemyData.photos[2],enemyData.photos[2]);
				m_enemyVoc1HP.fillAmount = enemyData.hpRemain / 100f;
				m_enemyVoc2HP.fillAmount = enemyData.hpRemain2 / 100f;
				m_enemyVoc3HP.fillAmount = enemyData.hpRemain3 / 100f;
				m_enemyVsResult.spriteName = (enemyData.hpRemain != 0 || enemyData.hpRemain2 != 0 || enemyData.hpRemain3 != 0) ? "shengli" : "shibai"; 

			}
		}
		 
		private string[] getVocHeadIcon(int vocation)
		{

			return null;
		}

#region NGUI CallBack
		/// <summary>
		/// NGUI calls this on click; DontRequireReceiver keeps a target that lacks callBackFun from
		/// raising an error.
		/// </summary>
		void OnClick()
		{
			if(callBackObj != null)
			{
				callBackObj.SendMessage(callBackFun, this, SendMessageOptions.DontRequireReceiver);
			}
		}
#endregion
	}
}
