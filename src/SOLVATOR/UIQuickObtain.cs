/*
 * Tells the player where to get a missing item. reset looks up the ItemInfoTab for the int id in
 * param1, then shows its slot, formatted name and obtain text. Go hides the screen and hands the
 * item's quality and the player's level to checkSourceMapID. Buy hides the screen and opens the
 * normal town store.
 */
using UnityEngine;

namespace SOLVATOR
{
    // where to get an item that is missing: its map or the store
    [AddComponentMenu("GUISingletons/UIQuickObtain")]
    public class UIQuickObtain : IBaseUI<UIQuickObtain>
    {
        public ItemSlot m_slot;
        public UILabel m_labelName;
        public UILabel m_labelObtain;

        protected ItemInfoTab m_itemInfo;

        protected override void Awake()
        {
            base.Awake();
            IBaseUIShareData.regeditSceneReleaseUI(this);
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);
            // param1 must be a boxed int, because the cast to int throws for any other type.
            m_itemInfo = MonoSingleton<ResTableMng>.Instance.getInfo<ItemInfoTab>((int)param1);
            m_slot.setData(null, m_itemInfo);
            m_labelName.text = m_itemInfo.formatName;
            // The table text holds the two characters backslash and n, which are turned into real
            // line breaks here. For example, "a\\nb" shows on two lines.
            m_labelObtain.text = m_itemInfo.quickObtain.Replace("\\n", "\n");
        }

        public void onClickGo()
        {
            hide();
            m_itemInfo.checkSourceMapID(m_itemInfo.quality, MonoSingleton<LocalMng>.Instance.m_roleInfo.level, false);
        }

        public void onClickBuy()
        {
            hide();
            IBaseUI<UITownStore>.simpleShow(StoreType.eNormal, 0, 0);
        }
    }
}
