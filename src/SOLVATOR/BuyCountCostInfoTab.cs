using UnityEngine;
using GameNet;
using GameNet.Protocol;

namespace SOLVATOR
{
	public class BuyCountCostInfoTab
	{
		public int count; //次数
		public CommonFlagData buyFatigueCost; //体力单价
		public int buyFatigueGain; //体力收益
		public CommonFlagData buyCoinCost; //金币单价
		public int buyCoinGain; //金币收益
		public int buyCoinCritRate; //金币暴击率
		public CommonFlagData resetMapCost; //副本重置花费
		public CommonFlagData resetMapCost2;//副本重置高级花费
		public CommonFlagData buyPVPCost; //购买PVP花费
	}	
}
