/*
 * Lets the player browse the rows of the DcmbInfoTab table one page at a time and start the battle
 * of the selected row. reset fills every label, reward slot and button for one index; paging sets
 * a pixel distance that Update slides two logo sprites across, and when it reaches zero the new
 * index is committed and reset runs again. Role or map updates from LocalMng also rerun reset
 * while the panel is shown.
 */
using UnityEngine;
using System.Collections.Generic;

using GameNet.Protocol;

namespace SOLVATOR
{
	[AddComponentMenu("GUISingletons/UITownDcmb")]
	public class UITownDcmb : IBaseUI<UITownDcmb>
	{
		/// <summary>
		/// Base pixels per frame for the logo slide.
		/// </summary>
		protected const int MinDragSpeed = 10;
		/// <summary>
		/// Smaller horizontal drag deltas are ignored.
		/// </summary>
		protected const int MinDragDelta = 15;
		
		public UILabel m_labelTitle;
		public UILabel m_labelTip;
		public UIButton m_btnPageUp;
		public UIButton m_btnPageDown;
		public UILabel m_labelLimit;
		public UISprite m_imgLogo1;
		public UISprite m_imgLogo2;
		public UILabel m_remainCount;
		public ItemSlot[] m_rewardSlots;
		public UILabel m_condition;
		public UIButton m_btnStart;
		
		/// <summary>
		/// Filled once in Awake in the table dictionary's enumeration order; every index here
		/// refers to this list.
		/// </summary>
		protected List<DcmbInfoTab> m_dcmbBaseList = new List<DcmbInfoTab>();
		protected int m_curIndex;
		protected UISprite m_curLogoImg;
		/// <summary>
		/// Pixels left to slide: positive pages to the next entry, negative to the previous, zero
		/// means idle.
		/// </summary>
		protected int m_curDragDis;
		
		/// <summary>
		/// The other of the two logo sprites, or null when the current one is neither.
		/// </summary>
		protected UISprite NextLogoImg
		{
			get {
				if (m_curLogoImg == m_imgLogo1)
				{
					return m_imgLogo2;
				}
				if (m_curLogoImg == m_imgLogo2)
				{
					return m_imgLogo1;
				}
				
				return null;
			}
		}
		
		protected override void Awake()
		{
			base.Awake();
			Dictionary<int, DcmbInfoTab> dic =  ResTableMng.Instance.getTable<DcmbInfoTab>();
			foreach (KeyValuePair<int, DcmbInfoTab> v in dic)
			{
				m_dcmbBaseList.Add(v.Value);
			}

			regeditSceneReleaseUI(this);
			LocalMng.Instance.regeditListener(onSendLocalMsg);
		}
		
		protected override void OnDestroy ()
		{
			base.OnDestroy();

			if (LocalMng.HasInstance)
			{
				LocalMng.Instance.releaseListener(onSendLocalMsg);
			}
		}

		public override void reset (object param1, object param2, object param3)
		{
			base.reset (param1, param2, param3);
			
			// A negative index picks the last list entry whose scene level the role meets; if none
			// qualifies it stays negative and the clamp below yields 0.
			int index = (int)param1;
			
			RoleInfo roleInfo = LocalMng.Instance.m_roleInfo;
			if (index < 0)
			{
				for (int i=m_dcmbBaseList.Count-1;i>=0;--i)
				{
					DcmbInfoTab dcmbInfo = m_dcmbBaseList[i];
					SceneInfoTab sceneInfo = ResTableMng.Instance.getInfo<SceneInfoTab>(dcmbInfo.mapID);
					if (roleInfo.level >= sceneInfo.needLevel)
					{
						index = i;
						break;
					}
				}
			}
			
			m_curIndex = Mathf.Clamp(index, 0, m_dcmbBaseList.Count-1);
			DcmbInfoTab baseInfo = m_dcmbBaseList[m_curIndex];
			SceneInfoTab sceneInfo2 = ResTableMng.Instance.getInfo<SceneInfoTab>(baseInfo.mapID);
			
			MapList maps = LocalMng.Instance.getMapList(4, 2);
			int countTotal = sceneInfo2.enterCount;
			int countPass = maps == null || maps.maps == null ? 0 : maps.maps.Count;
			uint hadPassCount = countPass > 0 ? (maps.maps[0].hadPassCount == null ? 0 : maps.maps[0].hadPassCount.Value) : 0;
			// Remaining tries are the scene's count minus the first map's pass count from
			// getMapList(4, 2), kept within 0..total: 3 allowed with 1 passed shows 2/3 in green.
			int remainCount = Mathf.Clamp(countTotal - (int)hadPassCount, 0, countTotal);
			
			// 功能
			m_labelTitle.text = sceneInfo2.formatName;
			// 指示
			m_labelTip.text = baseInfo.tip;
			// 条件
			
			m_condition.text = baseInfo.condition;
			
			// 剩余挑战次数
			m_remainCount.text = string.Format("{1}{0}/{2}", remainCount
			                                   , (remainCount<=0 ? "[ff0000]" : "[00ff00]")
			                                   , countTotal);
			
			// 限制信息
			m_labelLimit.text = string.Format("挑战等级: {2}{0}级[-]\n时间限制: [ffff00]{1}分钟", sceneInfo2.needLevel, baseInfo.secondLimit/60
			                                  , roleInfo.level < sceneInfo2.needLevel ? "[ff0000]" : "[00ff00]");
			// 奖励列表
			ItemGroupInfoTab viewItemGroupInfo = ResTableMng.Instance.getInfo<ItemGroupInfoTab>(sceneInfo2.viewItemGroupID);
			// Slots beyond the group's items are cleared with null.
			int flagCount = viewItemGroupInfo.flagDatas.Length;
			int slotCount = m_rewardSlots.Length;
			for (int i=0;i<slotCount;++i)
			{
				if (i<flagCount)
				{
					m_rewardSlots[i].setDataEx(viewItemGroupInfo.flagDatas[i]);
				}
				else
				{
					m_rewardSlots[i].setDataEx(null);
				}
			}
			
			// 翻页按钮
			m_btnPageUp.gameObject.SetActive(m_curIndex > 0);
			m_btnPageDown.gameObject.SetActive(m_curIndex < m_dcmbBaseList.Count-1);
			// 开始按钮
			m_btnStart.isEnabled = remainCount > 0;
			
			// Puts logo 1 back at the centre as the current sprite, hides the other and cancels
			// any slide.
			m_curLogoImg = m_imgLogo1;
			m_imgLogo1.gameObject.SetActive(true);
			m_imgLogo1.cachedTransform.localPosition = Vector3.zero;
			m_imgLogo2.gameObject.SetActive(false);
			m_curDragDis = 0;
			
			// 创建图片
			setLogoImg(m_curLogoImg, m_curIndex);
		}

		private void setLogoImg(UISprite imgLogo, int index)
		{
			DcmbInfoTab baseInfo = m_dcmbBaseList[index];
			
			imgLogo.spriteName = baseInfo.image;
		}
		
		private void onSendLocalMsg(CMessage msg)
		{
			if (!isShow())
				return;
			
			switch (msg.m_protoBody.cmd)
			{
			case CmdEnum.lRoleInfoUpdate:
			case CmdEnum.lMapUpdate:
				reset(m_curIndex, 0, 0);
				break;
			default:
				break;
			}
		}

		protected override void Update ()
		{
			base.Update();
			
			if (m_curDragDis != 0)
			{
				int toIndex = m_curIndex;
				// Speed grows with the distance left, so the slide slows toward its end: 400 px at
				// 0.016 s per frame moves 10 + 32 = 42 px.
				int deltaSpeed = MinDragSpeed + Mathf.FloorToInt(Mathf.Abs(m_curDragDis) * Time.deltaTime*5);
				if (m_curDragDis > 0)
				{
					++toIndex;
					
					m_curDragDis = Mathf.Max(0, m_curDragDis - deltaSpeed);
					
					// Paging forward, the current sprite moves from 0 to minus its width while the
					// other trails it at the distance left, arriving at 0.
					m_curLogoImg.cachedTransform.localPosition = new Vector3(m_curDragDis - m_curLogoImg.width, 0, 0);
					NextLogoImg.cachedTransform.localPosition = m_curLogoImg.cachedTransform.localPosition + new Vector3(m_curLogoImg.width, 0, 0);
				}
				else
				{
					--toIndex;
					
					m_curDragDis = Mathf.Min(0, m_curDragDis + deltaSpeed);
					
					// Paging back mirrors this: the current sprite goes from 0 to plus its width,
					// the other from minus its width to 0.
					m_curLogoImg.cachedTransform.localPosition = new Vector3(m_curLogoImg.width + m_curDragDis, 0, 0);
					NextLogoImg.cachedTransform.localPosition = m_curLogoImg.cachedTransform.localPosition - new Vector3(m_curLogoImg.width, 0, 0);
				}
				
				// reset then redraws the new index on logo 1 at the centre.
				if (m_curDragDis == 0)
				{
					m_curIndex = toIndex;
					m_curLogoImg = NextLogoImg;
					reset(m_curIndex, 0, 0);
				}
			}
		}
		
		private void OnDrag(Vector2 v2)
		{
			if (Mathf.Abs(v2.x) < MinDragDelta)
				return;
			
			
			// Dragging right shows the previous entry, dragging left the next.
			if (v2.x > 0)
			{
				onPageUp();
			}
			else if (v2.x < 0)
			{
				onPageDown();
			}
		}
		
		public void onPageUp()
		{
			// Ignored while a slide runs or at the first entry; the other sprite gets the previous
			// image and Update slides it in.
			if (m_curDragDis != 0)
				return;
			if (m_curIndex <= 0)
				return;
			m_curDragDis = -m_curLogoImg.width;
			NextLogoImg.gameObject.SetActive(true);
			setLogoImg(NextLogoImg, m_curIndex-1);
		}
		
		public void onPageDown()
		{
			if (m_curDragDis != 0)
				return;
			if (m_curIndex >= m_dcmbBaseList.Count-1)
				return;
			m_curDragDis = m_curLogoImg.width;
			NextLogoImg.gameObject.SetActive(true);
			setLogoImg(NextLogoImg, m_curIndex+1);
		}
		
		public void onClickStart()
		{
			DcmbInfoTab baseInfo = m_dcmbBaseList[m_curIndex];
			Map mapData = new Map();
			mapData.baseID = baseInfo.mapID;
			// Sends BattleStart carrying only the map id of the selected entry.
			MonoSingleton<NetMng>.Instance.SendProto(CmdEnum.BattleStart, mapData);
		}
	}
}
