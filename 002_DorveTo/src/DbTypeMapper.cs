using System;
using System.Collections.Generic;

internal class DbTypeMapper : TypedBinding2
{
    private DbTypeInfo typeInfo;

    private static readonly Dictionary<Type, SourcePropertyKind> kindsByType;

    public DbTypeMapper(Type type)
        : base(type)
    {
        initPhase = InitPhase.Complete;

        SetTypeInfo(DbTypeInfoFactory.Create(type));

        IsReferenceType = true;

        if (kindsByType.TryGetValue(ClrType, out var value))
        {
            sourcePropertyKind = value;
        }
    }

    static DbTypeMapper()
    {
        kindsByType = new Dictionary<Type, SourcePropertyKind>
        {
            { typeof(byte[]), SourcePropertyKind.SourceArray },
            { typeof(byte), SourcePropertyKind.Source },
            { typeof(short), SourcePropertyKind.Source },
            { typeof(int), SourcePropertyKind.Source },
            { typeof(decimal), SourcePropertyKind.SourceHiLo },
            { typeof(bool), SourcePropertyKind.SourceFlag },
            { typeof(string), SourcePropertyKind.SourceString },
            { typeof(DateTime), SourcePropertyKind.SourceDateTime },
            { typeof(DateTimeOffset), SourcePropertyKind.SourceDateTimeOffset },
            { typeof(float), SourcePropertyKind.SourceWithShadow },
            { typeof(double), SourcePropertyKind.SourceWithShadow },
            { typeof(long), SourcePropertyKind.SourceShadow }
        };
    }

    internal DbTypeInfo GetTypeInfo()
    {
        return typeInfo;
    }

    internal void SetTypeInfo(DbTypeInfo dbTypeInfo)
    {
        typeInfo = dbTypeInfo;
    }
}
