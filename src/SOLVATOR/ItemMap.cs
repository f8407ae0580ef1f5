/*
 * Displays one stage node on a map screen: a two-digit index, up to three stars, a lock overlay
 * and a connector line to another node. dynamicCreate clones the prefab, lays it out, fills it
 * through setData and stores the callback target. Clicks and drags on the node are both forwarded
 * to that target, so a panning container still receives drags that begin on a node. lineTo has to
 * run after both nodes are positioned, because it measures their current local positions.
 */
using UnityEngine;

namespace SOLVATOR
{
	[AddComponentMenu("GUIWidgets/ItemMap")]
	public class ItemMap : MonoBehaviour
	{
		public Map map;
		public SceneInfoTab mapBase;

		public Transform cacheTrans;
		public UISprite icon;
		public UISprite star1;
		public UISprite star2;
		public UISprite star3;
		public UILabel mapName;
		public UISprite locker;
		public UISprite line;

		public GameObject callBackObj;
		public string callBackFun;
		
		public static ItemMap dynamicCreate(Map map, SceneInfoTab mapBase, int baseDepth, bool canDrag, Transform parentTrans, GameObject callBackObj, string callBackFun)
		{
			ItemMap item = IBaseUIShareData.cloneUIPrefab("ItemMap").GetComponent<ItemMap>();
			item.setParent(baseDepth, canDrag, parentTrans, Vector3.zero, Vector3.one);
			item.setData(map, mapBase);
			item.callBackObj = callBackObj;
			item.callBackFun = callBackFun;
			return item;
		}
		
		void Awake()
		{
			gameObject.SetActive(false);
		}

		public void setParent(int baseDepth, bool canDrag, Transform parentTrans, Vector3 localPos, Vector3 localScale)
		{
			// The connector line sits below the icon, and the stars and name share a layer under
			// the lock overlay.
			line.depth = baseDepth + 1;
			icon.depth = baseDepth + 2;
			star1.depth = baseDepth + 3;
			star2.depth = baseDepth + 3;
			star3.depth = baseDepth + 3;
			mapName.depth = baseDepth + 3;
			locker.depth = baseDepth + 4;

			UIDragScrollView dragComp = gameObject.GetComponent<UIDragScrollView>();
			if (dragComp != null)
			{
				DestroyObject(dragComp);
			}

			cacheTrans.parent = parentTrans;
			cacheTrans.localPosition = localPos;
			cacheTrans.localScale = localScale;

			if (canDrag)
			{
				gameObject.AddComponent<UIDragScrollView>();
			}
		}

		/// <summary>
		/// Handles three cases. With no mapBase and no photo the node is hidden. With no mapBase
		/// but a photo it shows that sprite, three empty stars and no name. With a mapBase it shows
		/// the progress in map.
		/// </summary>
		public void setData(Map map, SceneInfoTab mapBase, string photo = null)
		{
			this.map = map;
			this.mapBase = mapBase;
			if (this.mapBase == null)
			{
				if (string.IsNullOrEmpty(photo))
				{
					gameObject.SetActive(false);
				}
				else
				{
					gameObject.SetActive(true);

					this.icon.spriteName = photo;
					this.star1.spriteName = "star_n";
					this.star2.spriteName = "star_n";
					this.star3.spriteName = "star_n";
					this.mapName.text = string.Empty;
				}
				// In the photo-only case the locker and line keep whatever state they had before.
				return;
			}
			gameObject.SetActive(true);
			
			// The index is zero-padded to two digits; for example, 7 becomes "07" and 12 stays
			// "12".
			this.mapName.text = string.Format("{0:00}", mapBase.index);
			if (map != null)
			{
				// A starCount of 0 counts as locked, showing the lock icon and the locker overlay.
				// For starCount 2, star1 and star2 become "star_h" and star3 stays "star_n".
				this.icon.spriteName = map.starCount == 0 ? mapBase.lockIcon : mapBase.icon;
				this.icon.MakePixelPerfect();
				this.star1.spriteName = map.starCount > 0 ? "star_h" : "star_n";
				this.star2.spriteName = map.starCount > 1 ? "star_h" : "star_n";
				this.star3.spriteName = map.starCount > 2 ? "star_h" : "star_n";
				this.locker.gameObject.SetActive(map.starCount == 0);
			}
			else
			{
				// Without a progress record the node is drawn as locked, with no stars.
				this.icon.spriteName = mapBase.lockIcon;
				this.icon.MakePixelPerfect();
				this.star1.spriteName = "star_n";
				this.star2.spriteName = "star_n";
				this.star3.spriteName = "star_n";
				this.locker.gameObject.SetActive(true);
			}

		}
		
		/// <summary>
		/// A null target hides the line. Otherwise the line's height becomes the truncated distance
		/// and its up axis points at the target; for example, from (0,0) to (30,40) gives a height
		/// of 50 and a direction of (0.6,0.8). Both positions are local, so the result only lines
		/// up when both nodes share a parent.
		/// </summary>
		public void lineTo(ItemMap target)
		{
			if (target == null)
			{
				this.line.gameObject.SetActive(false);
				return;
			}
			this.line.gameObject.SetActive(true);
			Vector3 to = target.cacheTrans.localPosition;
			Vector3 from = this.cacheTrans.localPosition;
			this.line.height = (int)Vector3.Distance(to, from);
			this.line.cachedTransform.up = (to - from).normalized;
		}

		void OnClick()
		{
			if (this.callBackObj != null)
			{
				this.callBackObj.SendMessage(this.callBackFun, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		void OnDrag(Vector2 delta)
		{
			if (this.callBackObj != null)
			{
				this.callBackObj.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
