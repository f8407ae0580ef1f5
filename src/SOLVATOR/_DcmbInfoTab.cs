/*
 * Holds one table row for a timed map task: its map, image, a limit in seconds, and tip and
 * condition text.
 */
using UnityEngine;

namespace SOLVATOR
{
    //Dynamic Map Battle(在线时长任务)
    public class DcmbInfoTab
    {
        public int id;
        public string name;                             //名称
        public string image;                            //素材资源
        public int mapID;                               //地图ID
        public int secondLimit;                         //时限
        public string tip;                              //注释(进入NPC附近/XX秒内完成)
        public string condition;                        //条件(等级提升/关卡造成XX点伤/xx)
    }
}
