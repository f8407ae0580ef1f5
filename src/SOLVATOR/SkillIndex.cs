namespace SOLVATOR
{
	// a unit's skill slots (index of Unit.m_skills); Normal and Skill1 name the first button's and the first learnt skill's slot
	public enum SkillIndex
	{
		None = -1,
		NormalAttack = 0,
		Normal = NormalAttack,
		SP1,
		Skill1 = SP1,
		SP2,
		SP3,
		SP4,
		Combo1,
		Combo2,
		Combo3,
		SP1_2,
		SP1_3,
		SP2_2,
		Max,
	}
}
