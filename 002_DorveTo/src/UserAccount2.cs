/*
 * Holds a user's optional id, email and name as read-only values set once in the constructor.
 */
using System;

internal sealed class UserAccount2
{
    private readonly Guid? id;
    private readonly string email;
    
    private readonly string name;

    public UserAccount2(Guid? id, string email, string name)
    {
        this.id = id;
        this.email = email;
        this.name = name;
    }

    public Guid? GetUserId() => id;
    public string Email => email;
    public string GetName() => name;
}
