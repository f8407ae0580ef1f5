/*
 * A sprite's level and stage quality scale fixed HP, attack and defence additions, optionally
 * returned as text.
 */
namespace SOLVATOR.Scripts
{
	// a sprite's attributes grow with its level and its stage's quality
	public class CSSpriteAttr
	{
		public static string formula(SpriteInfo sprite, UnitAttrSet attr, bool genStr, bool unFight)
		{
			SpriteStageInfoTab stage = MonoSingleton<ResTableMng>.Instance.getInfo<SpriteStageInfoTab>(sprite.baseID);
			// level 10 at quality 2: 10 * 3 = 30, so +1500 HP, +300 attack, +150 defence
			int factor = sprite.level * (1 + (int)stage.quality);
			if (unFight)
				factor = factor * SpriteInfo.unFightAttrAddition / 100;

			CommonFlagData[] adds = new CommonFlagData[] {
				new CommonFlagData(CommonFlag.eHP, 50 * factor),
				new CommonFlagData(CommonFlag.ePhy, 10 * factor),
				new CommonFlagData(CommonFlag.ePhyDef, 5 * factor),
			};
			string desc = string.Empty;
			foreach (CommonFlagData add in adds)
			{
				string line = MonoSingleton<LocalMng>.Instance.genAttrFromCommonData(attr, add, genStr);
				// every addition goes through genAttrFromCommonData; only with genStr are its
				// lines kept, one per line
				if (genStr)
					desc += (desc.Length > 0 ? "\n" : string.Empty) + line;
			}
			return genStr ? desc : null;
		}
	}
}
