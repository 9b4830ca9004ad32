    /// <summary>
    /// Holds mesh lists by reference; nothing is copied, so callers share and can change them.
    /// </summary>
    internal sealed class MeshDataBase : Document2
    {
        private readonly System.Collections.Generic.List<Vector34> vertices3d;
        private readonly System.Collections.Generic.List<Vector34> vertices2d;
        private readonly System.Collections.Generic.List<Vector34> normals;
        private readonly System.Collections.Generic.List<int> triangleVertexIndices;
        private readonly System.Collections.Generic.List<int> triangleNormalIndices;
        private readonly System.Collections.Generic.List<NamedColor> materials;

        public MeshDataBase(
            System.Collections.Generic.List<Vector34> vertices3D,
            System.Collections.Generic.List<Vector34> vertices2D,
            System.Collections.Generic.List<Vector34> normals,
            System.Collections.Generic.List<int> triangleVertexIndices,
            System.Collections.Generic.List<int> triangleNormalIndices,
            System.Collections.Generic.List<NamedColor> materialSpecifications)
        {
            vertices3d = vertices3D;
            vertices2d = vertices2D;
            this.normals = normals;
            this.triangleVertexIndices = triangleVertexIndices;
            this.triangleNormalIndices = triangleNormalIndices;
            materials = materialSpecifications;
        }

        /// <summary>
        /// The getter names do not match the fields: this returns the 3D vertices.
        /// </summary>
        public System.Collections.Generic.List<Vector34> GetPoints()
        {
            return vertices3d;
        }

        /// <summary>
        /// Returns the 2D vertex list.
        /// </summary>
        public System.Collections.Generic.List<Vector34> GetLines()
        {
            return vertices2d;
        }

        /// <summary>
        /// Returns the normals list.
        /// </summary>
        public System.Collections.Generic.List<Vector34> GetFaces()
        {
            return normals;
        }

        /// <summary>
        /// Returns the triangle vertex index list.
        /// </summary>
        public System.Collections.Generic.List<int> GetPointIndices()
        {
            return triangleVertexIndices;
        }

        /// <summary>
        /// Returns the triangle normal index list, which indexes into the normals.
        /// </summary>
        public System.Collections.Generic.List<int> GetFaceIndices()
        {
            return triangleNormalIndices;
        }

        public System.Collections.Generic.List<NamedColor> Materials
        {
            get
            {
                return materials;
            }
        }
    }
