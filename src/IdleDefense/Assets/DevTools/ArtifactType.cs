namespace IdleDefense
{
	// Artifact bonus ids (ID.BUFF_*) offered on the first artifact roll.
	public enum ArtifactType
	{
		ALTER_DPS = ID.BUFF_UNIT_DMG,
		ALTER_POWER = ID.BUFF_SKILL_POWER
	}
}
