namespace SOLVATOR {
	// chat channels as shown to the player: the ChatMng.FProto bits and the speaker (world horn)
	public static class ChatDefine
	{
		public enum ChatEnum : byte
		{
			eWorld = ChatMng.FProto.eWorld,
			eGuild = ChatMng.FProto.eGuild,
			ePrivate = ChatMng.FProto.ePrivate,
			eSystem = ChatMng.FProto.eSystem,
			eSpeaker = 16,
		}

		public static string ChatPrefix(ChatEnum channel)
		{
			switch (channel)
			{
				case ChatEnum.eWorld: return "[ffffff][世界][-]";
				case ChatEnum.eGuild: return "[00ffff][公会][-]";
				case ChatEnum.ePrivate: return "[ff00ff][私聊][-]";
				case ChatEnum.eSystem: return "[ffff00][系统][-]";
				default: return "[ff8000][喇叭][-]";
			}
		}
	}
}
