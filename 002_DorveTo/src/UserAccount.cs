/*
 * Serializable record holding a Guid id and an email string.
 */
using System;

[Serializable]
internal sealed class UserAccount
{
	public Guid Id { get; set; }
	public string Email { get; set; }
}
