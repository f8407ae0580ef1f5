/*
 * Holds one mission table row. It decides on the client whether the mission's daily time window is
 * open, using the server's current seconds into the day.
 */
using System;
using UnityEngine;
using GameNet.Protocol;

namespace SOLVATOR
{
    public class MissionInfoTab
    {
        public int id;
        public string name;                     //任务名称    
        public string icon;                       //图标       
        public MissionType type;                //类型   
        public int needLevel;                   //需求等级
        public CommonFlagData[] rewards;        //奖励                  
        public int needComplete;                //前置任务
        public string guideScript;           //指引脚本
        public TimeSpanTwo openTimeClient;                 //客户端判断格式@00:00:00-12:00:00
        public string desc;                     //描述

        public bool IsOpenByClient
        {
            get
            {
                // A missing time window means the mission is always open.
                if (openTimeClient == null)
                    return true;

                uint un_curTime32 = MonoSingleton<NetMng>.Instance.CurServerDaySeconds;
                // Both ends of the window are inclusive. For example, 00:00:00-12:00:00 spans 0 to
                // 43200 seconds, so it is open at 43200 and closed at 43201. If the start is later
                // than the end, the check never passes.
                if (un_curTime32 >= Convert.ToUInt32(openTimeClient.ts1.TotalSeconds) &&
                    un_curTime32 <= Convert.ToUInt32(openTimeClient.ts2.TotalSeconds))
                    return true;

                return false;
            }
        }        
    }
}
