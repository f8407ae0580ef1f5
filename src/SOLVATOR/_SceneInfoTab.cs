/*
 * Holds one stage table row and decodes difficulty, chapter and stage number from its id, the
 * reverse of getMapID. It formats colored display strings for the stage name, chapter name and its
 * position, with position shown green once LocalMng reports the map unlocked and red before.
 */
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class SceneInfoTab
    {
        public int id;
        public string name;
        public string icon;
        public string fileName;                       //场景文件名
        public string scriptName;
        public ItemQuality quality;                 //关卡质量(竖自滚动地图旧)
        public Vector3 iconPos;                    //竖自滚动地图旧:(月，星地图都不用了)
        public string sectionName;
        public string sectionBg;                      //章节背景图路径
        public int costFatigue;                     //消耗体力数
        public int needLevel;                       //需求等级
        public bool canSweep;
        public bool canReset;                       //可重置挑战次数
        public int enterCountGroupID;               //进入次数组ID
        public int enterCount;                      //可进入次数
        public int viewItemGroupID;              //预览道具组ID
        public string desc;                           //描述

        //双摇杆地图
        public Vector3 sceneCenter;             //地图中心点
        public float sceneHorWidth;           //横版地图：横屏宽度
        public float sceneVerHeight;           //横版地图：竖屏高度
        public float sceneHorHeight;         //竖版地图：横屏高度

        //本关目标
        public string sceneTargetDesc;      //本关目标描述

        //s,a,b,c评价 
        public CommonFlagData[] sceneScore; //本关卡评价

        public int scenePower;

        #region prop
        public string formatName
        {
            get
            {
                return string.Format("{0}{1}[-]", Quality.color(quality), name);
            }
        }

        public string formatSectionName
        {
            get
            {
                return string.Format("{0}{1}[-]", Quality.color(quality), sectionName);
            }
        }

        public string formatIndex
        {
            get
            {
                string color;
                // Green once LocalMng reports the map unlocked, red before.
                if (MonoSingleton<LocalMng>.Instance.isMapUnlock(this.id))
                    color = "[00ff00]";
                else
                    color = "[ff0000]";
                return string.Format("{0}{1}第{2}章第{3}关[-]", color, this.formatDifficulty, this.section, this.index);
            }
        }

        public string formatDifficulty
        {
            get
            {
                // Only difficulties 1 and 2 have a label; any other yields an empty string,
                // leaving a gap in formatIndex.
                if (difficulty == 1)
                    return "普通模式";
                else if (difficulty == 2)
                    return "精英模式";
                return string.Empty;
            }
        }

        public int difficulty
        {
            // For id 20305, difficulty is 2, section 3 and index 5; getMapID(2, 3, 5) rebuilds
            // 20305. A section or index of 100 or more would overflow into the next field.
            get { return id / 10000; }
        }

        public int section
        {
            get { return id / 100 % 100; }
        }

        public int index
        {
            get { return id % 100; }
        }

        public string lockIcon
        {
            // icon must hold an integer; the lock icon's name is that number plus 6.
            get { return (ConfigUtility.ParseInt(icon) + 6).ToString(); }
        }

        public static int getMapID(int difficulty, int section, int mapIndex)
        {
            return difficulty * 10000 + section * 100 + mapIndex;
        }

        public int enterCountWithVIP
        {
            get
            {
                // Every branch returns enterCount unchanged, so difficulty has no effect on the
                // result here.
                if (difficulty == (int)MapDifficulty.Normal)
                    return enterCount;
                else if (difficulty == (int)MapDifficulty.Elite)
                    return enterCount;
                return enterCount;
            }
        }
        #endregion
    }
}
