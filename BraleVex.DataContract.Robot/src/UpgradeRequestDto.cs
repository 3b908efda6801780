/*
 * Empty request type for an upgrade check; it carries no fields.
 */
namespace BraleVex.DataContract.Robot
{
    public class UpgradeRequestDto
    {
    }
}
