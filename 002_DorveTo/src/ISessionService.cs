/*
 * Opens with optional id and held value, closes by Guid, and clears synchronously.
 */
using System;
using System.Threading.Tasks;

internal interface ISessionService
{
    Task Open(bool isNew, Guid? id, HeldValue value);

    Task Close(Guid id);

    void Clear();
}
