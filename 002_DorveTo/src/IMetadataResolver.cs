/*
 * Maps a Type to its TypedBinding2 metadata.
 */
using System;

interface IMetadataResolver
{
    TypedBinding2 ResolveTypeMetadata(Type type);
}
