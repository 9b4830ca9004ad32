using DorveTo.Core.Common.Domain.ProductVersion;

namespace DorveTo.Core.Common.Domain.Activation
{
	/// <summary>
	/// What the activation pane shows: who is signed in, the licence's activation status with its
	/// message and invitations, and the product, its version and the device.
	/// </summary>
	class ActivationViewInfo
	{
		public bool IsAuthenticated { get; set; }

		public string IdentityFullName { get; set; }

		public string IdentityEmail { get; set; }

		public string ActivationStatusMessage { get; set; }

		public bool IsWarningActivationStatus { get; set; }

		public bool IsErrorActivationStatus { get; set; }

		public string ActivationStatusInvitation { get; set; }

		public bool MustShowGoToPortalInvitation { get; set; }

		public bool MustShowContactSupport { get; set; }

		public string LicenseTypeDescription { get; set; }

		public string AppProfileDescription { get; set; }

		public string CurrentProductVersion { get; set; }

		public Product CurrentProduct { get; set; }

		public string DeviceId { get; set; }
	}
}
