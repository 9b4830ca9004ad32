/*
 * Turns an access permission into a localized label: the base visitor calls one of the three Visit
 * methods, and each stores its resource string in Result.
 */
using DorveTo.Core.Resources.L10N.Common;

namespace DorveTo.Core.Common.Domain.Storage
{
	class GetDescriptionAccessPermissionVisitor : AccessPermissionVisitor
	{
		/// <summary>
		/// Stays null until one of the Visit methods runs.
		/// </summary>
		private string _result;

		public string Result { get => _result; set => _result = value; }

		protected override void VisitOwner()
		{
			Result = StringResources.Owner;
		}

		protected override void VisitEdit()
		{
			Result = StringResources.CanEdit;
		}

		protected override void VisitView()
		{
			Result = StringResources.CanView;
		}
	}
}
