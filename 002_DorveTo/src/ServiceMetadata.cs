/*
 * Holds three small types: metadata with a fixed resolved name and description, a list of 2D
 * points behind a property, and a log record stamped when it is built.
 */
using System;
using System.Collections.Generic;

internal sealed class ServiceMetadata : IMetadataProvider2 {
    public string GetName() {
        return StringResolver.ResolveString(-1973308551);
    }
    public string GetDescription() {
        return StringResolver.ResolveString(-1973308571);
    }
    public string GetVersion() {
        // No version is reported; callers get null.
        return null;
    }
    public string GetFormat(CacheEntry2 entry) {
        return entry.GetFormat();
    }
    public IDictionary<string, string> GetProperties() {
        // Each call returns a new empty dictionary, so changes made by one caller never reach
        // later calls.
        return new Dictionary<string, string>();
    }
}

internal sealed class PathGraph {
    private List<Point2D> vertices;
    public PathGraph() {
        vertices = new List<Point2D>();
    }
    public List<Point2D> Vertices {
        get {
            return vertices;
        }
        set {
            // The setter swaps in the given list as is, and that list may be null.
            vertices = value;
        }
    }
}

internal sealed class LogEntry : ILogEntry {
    private DateTime timestamp;
    private App.Views.MessageSeverity level;
    private string message;
    private string source;
    public LogEntry(App.Views.MessageSeverity level, string message, string source) {
        // Local time is taken at construction, not when the entry is later written anywhere.
        timestamp = DateTime.Now;
        this.level = level;
        this.message = message;
        this.source = source;
    }
    public DateTime GetTimestamp() {
        return timestamp;
    }
    public App.Views.MessageSeverity Level {
        get {
            return level;
        }
    }
    public string Message {
        get {
            return message;
        }
    }
    public string GetSource() {
        return source;
    }
}
