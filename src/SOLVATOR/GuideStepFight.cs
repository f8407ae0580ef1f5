namespace SOLVATOR
{
	// fight guide steps in order (RoleInfo.guideStepFight)
	public enum GuideStepFight
	{
		eNone = 0,
		eVoc2Unlock,
		eVoc2Change,
		eVoc3Unlock,
		eSP4Unlock,
		eSP4
	}
}
