/*
 * Maps item quality levels to a display name, colour tag and icon ID: ItemQuality values index
 * three parallel arrays by their byte value, while the devil variants take a 1-based int and go
 * through a switch.
 */
namespace SOLVATOR
{
	//物品品级
    public static class Quality
    {
		public static string[] Names = new string[]{"普通", "优秀", "精良","稀有", "史诗", "传说", "[error1]", "[error2]", "[error3]", "[error4]", "[error5]"};
		public static string[] Colors = new string[]{"[ffffff]", "[45dd45]", "[0088ff]", "[dd66ff]", "[ff8b0f]", "[ffff00]", "[error1]", "[error2]", "[error3]", "[error4]", "[error5]"};
        //黄色图片前缀：Texture/UI/Quality/quality_yellow_灰绿蓝紫
        public static string[] Icons = new string[]{"1008", "1009", "1010", "1011", "1012","1012", "error1", "error2", "error3", "error4", "error5"};

		/// <summary>
		/// A quality whose byte value is 11 or more falls outside the arrays and throws.
		/// </summary>
		public static string name(ItemQuality q) { return Names[(byte)q]; }
		public static string color(ItemQuality q) { return Colors[(byte)q]; }
		public static string icon(ItemQuality q) { return Icons[(byte)q]; }
		public static string nameDevil(int q) { 
			// Levels 1 to 6 map to fixed strings; 0, negative values and anything above 6 fall
			// through to the default.
			switch(q - 1){
				case 0: return "1";
				case 1: return "11";
				case 2: return "21";
				case 3: return "31";
				case 4: return "41";
				case 5: return "51";
				default: return "灰色";
			}
		}
		public static string colorDevil(int q) { 
			switch(q - 1){
				case 0: return "[ffffff]";
				case 1: return "[45dd45]";
				case 2: return "[0088ff]";
				case 3: return "[0088ff]";
				case 4: return "[dd66ff]";
				case 5: return "[dd66ff]";
				default: return "[aaaaaa]";
			}
		}
		public static string iconDevil(int q) { 
			switch(q - 1){
				case 0: return "1008";
				case 1: return "1009";
				case 2: return "1010";
				case 3: return "1010";
				case 4: return "1011";
				case 5: return "1011";
				default: return "empty";
			}
		}
    }
}
