/*
 * Holds one table row for a multi-wave map entry. Its section is not stored but is read from the
 * scene table.
 */
using UnityEngine;

namespace SOLVATOR
{
    public class EmzcInfoTab
    {
        public int id;
        public string name;
        public string image;                        //图片
        public int mapID;                           //地图ID
        public int waves;                           //波数
 
        public int section
        {
            get
            {
                // Looks up the scene row for mapID on every read and returns that scene's section.
                SceneInfoTab scene = MonoSingleton<ResTableMng>.Instance.getInfo<SceneInfoTab>(mapID);
                return scene.section;
            }
        }
    }
}
