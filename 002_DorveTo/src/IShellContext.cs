/*
 * Shell context that gives a navigator, a title and a payload-handler action.
 */
using System;

public interface IShellContext
{
	Authority GetNavigator();

	string GetTitle();

	Action<IMetadataProvider3> GetPayloadHandler();
}
