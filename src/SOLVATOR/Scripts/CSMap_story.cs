using System;
using System.Collections.Generic;

namespace SOLVATOR.Scripts
{
	// the new role's first fight: the story is told, the fight follows, and the game goes on in town whatever its end
	public class CSMap_story : CSMap_fight
	{
		public override void start()
		{
			int storyID = int.MaxValue;
			foreach (int id in MonoSingleton<ResTableMng>.Instance.getTable<StoryInfoTab>().Keys)
				storyID = Math.Min(storyID, id);
			Action fight = base.start;
			IBaseUI<UIStory>.simpleShow(storyID, fight, 0);
		}

		public override string mapQuitTip()
		{
			return "是否跳过剧情，直接进入主城？";
		}

		protected override void win() { MonoSingleton<LocalMng>.Instance.startEnterTown(); }

		protected override void lose() { MonoSingleton<LocalMng>.Instance.startEnterTown(); }
	}
}
