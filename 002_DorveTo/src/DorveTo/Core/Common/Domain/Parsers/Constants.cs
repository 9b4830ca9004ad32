namespace DorveTo.Core.Common.Domain.Parsers
{
    /// <summary>
    /// The line keywords of the Wavefront OBJ and MTL files that ObjFileLoader reads.
    /// </summary>
    internal static class Constants
    {
        public const string Vertex = "v";
        public const string UVMap = "vt";
        public const string Normal = "vn";
        public const string Face = "f";
        public const string MaterialLibrary = "mtllib";
        public const string MaterialName = "usemtl";
        public const string NewMaterial = "newmtl";
        public const string Diffuse = "Kd";
        public const string Dissolve = "d";
        public const string Transparency = "Tr";
    }
}
