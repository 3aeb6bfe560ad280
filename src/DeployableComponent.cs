/*
 * Identifies deployable components; each name becomes a key in the versions file.
 */
namespace TrackIt.Deployment.Common
{
    public enum DeployableComponent
    {
        None = 0,
        Server = 1,
        Web = 2,
        ApprovalWorkFlow = 3,
        WebSurvey = 5
    }
}
