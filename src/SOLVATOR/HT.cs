namespace SOLVATOR
{
	// hypertext link kind, written as its number before the '@' of a link
	public enum HT
	{
		CHAT_LINK_USER_INFO = 1,
		CHAT_LINK_USER_INFO_FULL,
		CHAT_LINK_ITEM,
		CHAT_LINK_ITEM_INFO,
		CHAT_LINK_ITEM_INFO_2,
		CHAT_LINK_ITEM_INFO_NO_MAP,
		CHAT_LINK_SCRIPT,
		CHANT_LINK_SN,
		CHAT_LINK_URL
	}
}
