/*
 * Supplies a description attribute whose text comes from a ResourceManager built for the given
 * resource type, looked up by key each time Description is read.
 */
using System;
using System.ComponentModel;
using System.Resources;

/// <summary>
/// Description attribute whose text is looked up in a resource file.
/// </summary>
internal sealed class LocalizedDescription : DescriptionAttribute
{
    private readonly string m_resourceKey;
    private readonly ResourceManager m_resourceManager;

    public LocalizedDescription(string resourceKey, Type resourceType)
    {
        m_resourceManager = new ResourceManager(resourceType);
        m_resourceKey = resourceKey;
    }

    public override string Description
    {
        get
        {
            string description = m_resourceManager.GetString(m_resourceKey);
            if (!string.IsNullOrEmpty(description))
            {
                return description;
            }

            // When the lookup yields null or empty, the key itself is returned between two
            // resolved strings, so a missing entry still shows its key.
            return StringResolver.ResolveString(-1973038886) + m_resourceKey + StringResolver.ResolveString(-1973038877);
        }
    }
}
