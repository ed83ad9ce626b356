/*
 * Names the artifact-getting achievement id as a milestone type.
 */
namespace IdleDefense
{
    public enum MilestoneType
    {
        UPGRADE_ARTIFACT = ID.ID_ACHI_GET_ARTIFACTS
    }
}
