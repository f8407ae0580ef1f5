/*
 * Keeps one live panel per UI type T and creates it on demand. Awake stores the component as the
 * static instance, and OnDestroy clears it only if it still points to this object. simpleShow
 * clones a prefab named after T, parents it under Main's m_uiRoot with an identity local
 * transform, and then calls show on the stored instance. The static helpers test both null and
 * Equals(null), so a destroyed Unity object counts as absent.
 */
using System;
using GameNet.Protocol;
using UnityEngine;

namespace SOLVATOR
{
	/// <summary>
	/// UI单例泛型基类
	/// </summary>
	public abstract class IBaseUI<T> : SOLVATOR.IBaseUIAction
	{
		// 单例
		private static T instance;
		public static T Instance
		{
			get
			{
				// A missing panel is built here through simpleShow with three boxed zeros as show
				// parameters, so reading Instance can display the panel as a side effect.
				if (instance == null)
				{
					UnityEngine.Debug.LogWarning(typeof(T).ToString() + ".Instance unsafe call...");
					simpleShow(0, 0, 0);
				}
				return instance;
			}
		}
		public static bool HasInstance
		{
			// Equals(null) also catches a destroyed Unity object whose C# reference is still set.
			get { return instance != null && !instance.Equals(null); }
		}

		public static void simpleShow(object t = null, object t1 = null, object t2 = null)
		{
			if (IBaseUI<T>.instance == null || IBaseUI<T>.instance.Equals(null))
			{
				// The prefab name is the last dot segment of the type name, e.g.
				// "SOLVATOR.UITownActivity" gives "UITownActivity".
				string[] tmpSplitArray = typeof(T).ToString().Split('.');
				string tmpUIName = tmpSplitArray[tmpSplitArray.Length - 1];
				GameObject tmpUIObj = IBaseUIShareData.cloneUIPrefab(tmpUIName);
				tmpUIObj.SetActive(false);
				Transform tmpTrans = tmpUIObj.transform;
				tmpTrans.parent = MonoSingleton<Main>.Instance.m_uiRoot.transform;
				tmpTrans.localPosition = Vector3.zero;
				tmpTrans.localRotation = Quaternion.identity;
				tmpTrans.localScale = Vector3.one;
				tmpUIObj.name = tmpUIName;
			}

			// If Awake has not set instance during cloning, the cast yields null and only a
			// warning is logged.
			IBaseUI<T> operTmp = IBaseUI<T>.instance as IBaseUI<T>;
			if (operTmp != null)
			{
				operTmp.show(t, t1, t2);
			}
			else
			{
				d.DebugLog.Warn(D.z.a, "show " + typeof(T).ToString() + " error ");
			}
		}
		public static void simpleHide()
		{
			if (IBaseUI<T>.isSimpleShow())
			{
				(IBaseUI<T>.Instance as IBaseUI<T>).hide();
			}
		}
		public static bool isSimpleShow()
		{
			return IBaseUI<T>.HasInstance && (IBaseUI<T>.Instance as IBaseUI<T>).isShow();
		}
		public static bool isSimpleAnimation()
		{
			return IBaseUI<T>.HasInstance && (IBaseUI<T>.Instance as IBaseUI<T>).isAnimation();
		}
		public static void simpleToggleShowHide(object t, object t1, object t2)
		{
			if (IBaseUI<T>.isSimpleShow())
			{
				IBaseUI<T>.simpleHide();
			}
			else
			{
				IBaseUI<T>.simpleShow(t, t1, t2);
			}
		}

		protected override void Awake()
		{
			base.Awake();
			// Each new Awake overwrites the slot, so the newest object of type T becomes the
			// singleton.
			IBaseUI<T>.instance = (T)(object)this;
		}
		protected virtual void OnDestroy()
		{
			// ui-tree
			setParentUI(null);
			hideChildUI();

			// ui-single-ton
			releaseInstance();
		}
		private void releaseInstance()
		{
			// The check stops a duplicate being destroyed from wiping the slot that now belongs to
			// another object.
			if (IBaseUI<T>.instance != null && IBaseUI<T>.instance.Equals(this))
			{
				IBaseUI<T>.instance = default(T);
			}
		}
	}
}
