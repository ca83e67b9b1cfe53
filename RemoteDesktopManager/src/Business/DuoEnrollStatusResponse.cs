/*
 * Response type that adds an enrollment status to the fields inherited from BaseDuo.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
	public class DuoEnrollStatusResponse : BaseDuo
	{
		DuoEnrollStatus _enrollStatusType;
		public DuoEnrollStatus EnrollStatusType { get => _enrollStatusType; set => _enrollStatusType = value; }
	}

}
