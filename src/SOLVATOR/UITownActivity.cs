using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
	/// <summary>
	/// 镇安活动
	/// </summary>
	[AddComponentMenu("GUISingletons/UITownActivity")]
	public class UITownActivity : ICSLightUI<UITownActivity>
	{

	}
}
