/*
 * Shows a reward preview: loadItemViews reads an item-group ID and a description into static
 * fields, and reset fills the slot views from that group and sets the label. Load must happen
 * before reset, otherwise group 0 is looked up.
 */
using System;
using System.IO;
using UnityEngine;


namespace SOLVATOR
{
    /// <summary>
    /// 充值窗口
    /// </summary>
	[AddComponentMenu( "GUISingletons/UITownFirstCharge" )]
	public class UITownFirstCharge : IBaseUI<UITownFirstCharge>
	{
        public ItemSlot[] m_slotViews;
        public UILabel m_desc;

        private static int s_viewItemGroupID = 0;
        private static string s_viewDesc = string.Empty;
        /// <summary>
        /// Skips the first line, then splits the second by commas into the group ID and the
        /// description; a null reader leaves the ID at 0 and the previous description in place.
        /// </summary>
        public static void loadItemViews( StringReader reader )
        {
            s_viewItemGroupID = 0;
            if ( reader == null ) return;
            
            reader.ReadLine();

            string[] ts = reader.ReadLine().Split( ',' );
            s_viewItemGroupID = ts[ 0 ].ParseInt();
            s_viewDesc = ts[ 1 ];

            reader.Close();
        }

        protected override void Awake()
        {
            base.Awake();

            IBaseUIShareData.regeditSceneReleaseUI( this );
        }

        public override void reset(object param1, object param2, object param3)
        {
            base.reset(param1, param2, param3);

            ItemGroupInfoTab infoGroup = ResTableMng.Instance.getInfo<ItemGroupInfoTab>( s_viewItemGroupID );
            int nItems = infoGroup.flagDatas.Length;

            // Slots beyond the group's item count are cleared with the parameterless setDataEx.
            for (int i = 0, iNum = m_slotViews.Length; i < iNum; i++)
            {
                if (i < nItems)
                {
                    m_slotViews[ i ].setDataEx( infoGroup.flagDatas[ i ] );
                }
                else
                {
                    m_slotViews[ i ].setDataEx();
                }
            }

            m_slotViews[ 0 ].setEffectQuality( ItemQuality.Epic );

            m_desc.text = s_viewDesc;
        }

        /// <summary>
        /// 立即购买
        /// </summary>
        public void onClickCharge()
        {
            IBaseUI<UITownStore>.simpleShow( StoreType.eCharge, 0, 0 );
        }
	}
}
