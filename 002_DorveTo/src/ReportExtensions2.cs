/// <summary>
/// Both overloads set the receiver's connection info to the Custom status, give it a NamedEntry
/// serializer, and return the same object so calls can be chained.
/// </summary>
public static class ReportExtensions2 {
    public static ProjectCreation AddNamedEntry(this ProjectCreation projectCreation, string value, string name) {
        projectCreation.GetConnectionInfo().SetStatus(ErrorKind.Custom);
        // NamedEntry takes the name first, which is the reverse of this method's parameter order.
        projectCreation.GetConnectionInfo().SetSerializer(new NamedEntry(name, value));
        return projectCreation;
    }
    public static ReportPage AddNamedEntry(this ReportPage reportPage, string value, string name) {
        reportPage.GetConnectionInfo().SetStatus(ErrorKind.Custom);
        reportPage.GetConnectionInfo().SetSerializer(new NamedEntry(name, value));
        return reportPage;
    }
}
