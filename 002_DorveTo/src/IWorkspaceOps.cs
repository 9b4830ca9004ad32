/// <summary>
/// Synchronous workspace operations: open, save and compare by path with a name, user and comment,
/// plus a three-part read and checks for dirty, lock and undo/redo state.
/// </summary>
internal interface IWorkspaceOps
{
	bool IsReady();

	void Open(string path);

	void Save(string path, string name, string user, string comment);

	bool Exists(string path);

	bool Compare(string path, string name, string user, string comment);

	bool TryRead(out string value, out bool first, out bool second);

	bool SetFlag(bool value);

	bool IsDirty();

	bool IsLocked();

	bool CanUndo();

	bool CanRedo();
}
