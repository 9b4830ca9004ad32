using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DorveTo.Core.Common.Domain.Parsers;
using DorveTo.Core.Common.Facade;
using DorveTo.Core.Common.Toolkit.Color;
using Language = DorveTo.Core.Common.Language;

/// <summary>
/// This parser supports obj files together with their mtl material libraries.
/// </summary>
internal static class ObjFileLoader
{
    /// <summary>
    /// Parses the obj file with the specified path or embedded resource.
    /// </summary>
    /// <param name="path">The obj file path.</param>
    /// <param name="isEmbedded">Is the file a embedded resource?</param>
    /// <returns>
    /// The 3D model.
    /// </returns>
    public static MeshDataBase LoadModel(string path, bool isEmbedded)
    {
        // Positions from "v", texture coordinates from "vt" and normals from "vn" lines, in file
        // order; face indices point into these lists.
        List<Vector34> vertices = new List<Vector34>();
        List<Vector34> textures = new List<Vector34>();
        List<Vector34> normals = new List<Vector34>();

        // Parallel per-corner lists: entry i of each belongs to the same triangle corner, so they
        // must be appended in step.
        List<uint> vertexIndicies = new List<uint>();
        List<uint> textureIndices = new List<uint>();
        List<uint> normalIndices = new List<uint>();
        List<int> materialIndices = new List<int>();

        // Maps a lowercased material name to its position in materials, which is the value stored
        // per corner.
        IDictionary<string, int> materialNameIndices = new Dictionary<string, int>();
        List<NamedColor> materials = new List<NamedColor>();

        const int noMaterial = -1; // Flag for this model indicating no material for face needed
        int currentMaterial = noMaterial;

        if (!isEmbedded)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException(Language.Language.ERR_FILE_NOT_FOUND + path + Language.Language.ERR_BRACE);
            }
        }

        using (StreamReader reader = OpenFile(path, isEmbedded))
        {
            while (!reader.EndOfStream)
            {
                // Lines are lowercased before splitting, so keywords and material names match
                // case-insensitively; material names are lowercased in ParseMaterials as well.
                List<string> lines = new List<string>(reader.ReadLine().ToLower().Split(' '));

                // Repeated spaces yield empty tokens; removing them keeps the positional
                // lines[0..2] reads aligned.
                lines.RemoveAll(s => s == string.Empty); // Empty strings cause index errors

                if (lines.Count == 0) // Trim 0-length inputs
                {
                    continue;
                }

                // Remove content header
                string content = lines[0];
                lines.RemoveAt(0);

                switch (content)
                {
                    case Constants.Vertex:
                        // Requires at least three numbers after the keyword; fewer throws
                        // ArgumentOutOfRangeException.
                        vertices.Add(new Vector34(ParseFloat(lines[0]), ParseFloat(lines[1]), ParseFloat(lines[2])));
                        break;
                    case Constants.UVMap:
                        // The third texture coordinate is optional and defaults to 0, so
                        // two-component "vt u v" lines are accepted.
                        textures.Add(new Vector34(ParseFloat(lines[0]), ParseFloat(lines[1]), lines.Count < 3 ? 0f : ParseFloat(lines[2])));
                        break;
                    case Constants.Normal:
                        normals.Add(new Vector34(ParseFloat(lines[0]), ParseFloat(lines[1]), ParseFloat(lines[2])));
                        break;
                    case Constants.Face:

                        List<uint> faceIndicies = new List<uint>();
                        List<uint> texIndicies = new List<uint>();
                        List<uint> normalIndicesList = new List<uint>();

                        foreach (string s in lines)
                        {
                            if (s.Length == 0)
                            {
                                continue;
                            }
                            // A face token is "v", "v/t", "v//n" or "v/t/n"; an empty middle part
                            // means no texture index.
                            string[] values = s.Split('/');
                            // OBJ indices are 1-based; subtracting 1 gives list positions. A "0"
                            // or negative index fails here, since uint.Parse rejects negatives and
                            // 0 - 1 wraps.
                            faceIndicies.Add(uint.Parse(values[0]) - 1);

                            if (values.Length > 1 && values[1].Length != 0)
                            {
                                texIndicies.Add(uint.Parse(values[1]) - 1);
                            }

                            if (values.Length > 2)
                            {
                                normalIndicesList.Add(uint.Parse(values[2]) - 1);
                            }
                        }

                        // Triangle
                        vertexIndicies.Add(faceIndicies[0]);
                        // Every face yields the triangle (0,1,2); faces with fewer than three
                        // corners throw.
                        vertexIndicies.Add(faceIndicies[1]);
                        vertexIndicies.Add(faceIndicies[2]);

                        // One material entry per corner keeps materialIndices the same length as
                        // vertexIndicies.
                        materialIndices.AddRange(new[] { currentMaterial, currentMaterial, currentMaterial });

                        // Texture and normal indices are added only when the face supplies them
                        // for all three corners, so these lists can end up shorter than
                        // vertexIndicies.
                        if (texIndicies.Count >= 3)
                        {
                            textureIndices.Add(texIndicies[0]);
                            textureIndices.Add(texIndicies[1]);
                            textureIndices.Add(texIndicies[2]);
                        }
                        if (normalIndicesList.Count >= 3)
                        {
                            normalIndices.Add(normalIndicesList[0]);
                            normalIndices.Add(normalIndicesList[1]);
                            normalIndices.Add(normalIndicesList[2]);
                        }

                        // Only quads get a second triangle; extra corners of faces with five or
                        // more vertices are dropped.
                        if (faceIndicies.Count != 4)
                        {
                            continue;
                        }

                        // Equally rotate as in above
                        vertexIndicies.Add(faceIndicies[2]);
                        // The quad 0,1,2,3 is split into (0,1,2) and (2,3,0), keeping the same
                        // winding as the first triangle.
                        vertexIndicies.Add(faceIndicies[3]);
                        vertexIndicies.Add(faceIndicies[0]);

                        materialIndices.AddRange(new[] { currentMaterial, currentMaterial, currentMaterial });

                        if (texIndicies.Count == 4)
                        {
                            textureIndices.Add(texIndicies[2]);
                            textureIndices.Add(texIndicies[3]);
                            textureIndices.Add(texIndicies[0]);
                        }
                        if (normalIndicesList.Count == 4)
                        {
                            normalIndices.Add(normalIndicesList[2]);
                            normalIndices.Add(normalIndicesList[3]);
                            normalIndices.Add(normalIndicesList[0]);
                        }

                        break;
                    case Constants.MaterialLibrary:
                        // Relative library names are resolved against the OBJ location; a null
                        // result means the library file did not exist.
                        IDictionary<string, NamedColor> libMaterials = ParseMaterials(ResolveMaterialPath(path, lines[0], isEmbedded), isEmbedded);
                        if (libMaterials == null) // Failed to load
                        {
                            continue;
                        }
                        foreach (var pair in libMaterials)
                        {
                            // A material name already defined by an earlier library aborts the
                            // whole load with an exception.
                            if (materialNameIndices.ContainsKey(pair.Key))
                            {
                                throw new InvalidOperationException(Language.Language.MSG_MULTIPLE_DEFINITIONS + path + Language.Language.MSG_SAME_MATERIAL + pair.Key + Language.Language.MSG_IGNORED);
                            }

                            materialNameIndices.Add(pair.Key, materials.Count);
                            materials.Add(pair.Value);
                        }
                        break;

                    case Constants.MaterialName:
                        // A "usemtl" naming an unknown material leaves the previous material
                        // active instead of resetting to noMaterial.
                        if (materialNameIndices.ContainsKey(lines[0]))
                        {
                            currentMaterial = materialNameIndices[lines[0]];
                        }
                        break;
                }
            }
        }

        return CreateModel(vertices, textures, normals, vertexIndicies, materialIndices, textureIndices, normalIndices, materials);
    }

    private static string ResolveMaterialPath(string path, string subpath, bool isEmbedded)
    {
        if (isEmbedded)
        {
            // Resource names are dot-separated; the last two parts (file name and extension) are
            // dropped and replaced by subpath, e.g. "A.B.model.obj" with "model.mtl" gives
            // "A.B.model.mtl".
            var arr = path.Split('.');

            string toReturn = string.Empty;
            for (int i = 0, stop = arr.Length - 2; i < stop; i++)
            {
                toReturn += arr[i] + '.';
            }

            toReturn += subpath;

            return toReturn;
        }
        else
        {
            var directory = Path.GetDirectoryName(path);
            return Path.Combine(directory, subpath);
        }
    }

    /// <summary>
    /// Opens the file using either standard C# or embedded resources methods.
    /// </summary>
    /// <param name="path">The file path.</param>
    /// <param name="isEmbedded">Is the file embedded?</param>
    /// <returns>A reader of the file.</returns>
    private static StreamReader OpenFile(string path, bool isEmbedded)
    {
        if (isEmbedded)
        {
            return new StreamReader(ResourceFacade.ReadEmbeddedResourceAsStream(path));
        }
        else
        {
            return new StreamReader(path);
        }
    }

    /// <summary>
    /// Parses the material list from the corresponding .mtl file.
    /// </summary>
    /// <param name="path">The mtl file path.</param>
    /// <param name="isEmbedded">Is the material file embedded?</param>
    /// <returns>
    /// The list of materials.
    /// </returns>
    private static IDictionary<string, NamedColor> ParseMaterials(string path, bool isEmbedded)
    {
        IDictionary<string, NamedColor> toReturn = new Dictionary<string, NamedColor>();
        string name = null;
        Color color = Colors.Black;
        float opacity = 1f;

        if (!isEmbedded)
        {
            if (!File.Exists(path))
            {
                // Returning null instead of throwing lets the model load without colours.
                return null; // A missing material file is ignored.
            }
        }

        using (StreamReader reader = OpenFile(path, isEmbedded))
        {
            while (!reader.EndOfStream)
            {
                string[] s = reader.ReadLine().Split(' ').Where(r => !string.IsNullOrEmpty(r)).ToArray();

                if (s.Length == 0)
                {
                    continue;
                }

                switch (s[0])
                {
                    case Constants.NewMaterial: // New reader parse

                        // A new "newmtl" first stores the material collected so far, then resets
                        // the colour and opacity defaults for the next one.
                        if (!string.IsNullOrEmpty(name))
                        {
                            // Opacity in 0..1 becomes the alpha byte, e.g. 0.5 gives 127; values
                            // outside that range wrap when cast.
                            var m = new NamedColor(name, Color.FromArgb((byte)(opacity * 255), color.Red, color.Green, color.Blue));
                            toReturn.Add(name, m);
                            opacity = 1;
                            color = Colors.Black;
                            name = null;
                        }

                        name = s[1].ToLower();
                        break;
                    case Constants.Diffuse:
                        // Kd components in 0..1 are scaled to bytes, e.g. 0.2 gives 51.
                        color = Color.FromRgb((byte)(ParseFloat(s[1]) * 255), (byte)(ParseFloat(s[2]) * 255), (byte)(ParseFloat(s[3]) * 255));
                        break;
                    case Constants.Dissolve:
                        opacity = ParseFloat(s[1]);
                        break;
                    case Constants.Transparency:
                        // "Tr" is transparency, the inverse of "d", so 0.25 becomes opacity 0.75.
                        // Whichever of the two comes last wins.
                        opacity = 1 - ParseFloat(s[1]);
                        break;
                }
            }
        }

        // The last material has no following "newmtl", so it is stored here.
        if (!string.IsNullOrEmpty(name))
        {
            var m = new NamedColor(name, Color.FromArgb((byte)(opacity * 255), color.Red, color.Green, color.Blue));
            toReturn.Add(name, m);
        }
        return toReturn;
    }

    /// <summary>
    /// Parses the float.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <returns>The parsed floating point value.</returns>
    private static float ParseFloat(string input)
    {
        // Invariant culture forces "." as the decimal separator regardless of the user's locale.
        return float.Parse(input, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Create the 3D model.
    /// </summary>
    /// <param name="vertices">The vertices of the model.</param>
    /// <param name="normals">The list of normal vectors for the 3D mesh.</param>
    /// <param name="textures">The list of texture indicies.</param>
    /// <param name="vertexIndices">The list of indicies of the vertices.</param>
    /// <param name="materialIndexList">The list of material index list.</param>
    /// <param name="textureIndices">The texture indicies.</param>
    /// <param name="normalIndices">The normal indicies.</param>
    /// <param name="materials">The list of materials.</param>
    /// <returns>The 3D model.</returns>
    private static MeshDataBase CreateModel(List<Vector34> vertices, List<Vector34> textures, List<Vector34> normals, List<uint> vertexIndices, List<int> materialIndexList, List<uint> textureIndices, List<uint> normalIndices, List<NamedColor> materials)
    {
        // Builds a single-index mesh: each distinct combination of position, texture coordinate,
        // normal and material becomes one output vertex.
        List<Vector34> vert = new List<Vector34>();
        List<Vector34> tex = new List<Vector34>();
        List<Vector34> norm = new List<Vector34>();
        List<int> mat = new List<int>();
        List<int> indices = new List<int>();

        Dictionary<Tuple<Vector34, Vector34, Vector34, int>, int> doneMap = new Dictionary<Tuple<Vector34, Vector34, Vector34, int>, int>();

        int textureCount = textureIndices.Count;
        int normalsCount = normalIndices.Count;

        for (int i = 0; i < vertexIndices.Count; i++)
        {
            Vector34 vert1 = vertices[(int)vertexIndices[i]];
            // Corners without texture or normal data get flag vectors; this pairs with the loader
            // appending those indices per triangle, in order.
            Vector34 tex1 = i < textureCount ? textures[(int)textureIndices[i]] : Vector34.NoEuclidVectorFlag;
            Vector34 norm1 = i < normalsCount ? normals[(int)normalIndices[i]] : Vector34.NoNormalFlag;
            int matIndex = materialIndexList[i];

            Tuple<Vector34, Vector34, Vector34, int> key = new Tuple<Vector34, Vector34, Vector34, int>(
                vert1, tex1, norm1, matIndex);

            // Identical corners reuse the earlier vertex index, so shared vertices are not
            // duplicated.
            if (doneMap.ContainsKey(key)) // Share the index.
            {
                indices.Add(doneMap[key]);
                continue;
            }

            doneMap.Add(key, doneMap.Count);
            vert.Add(vert1);
            tex.Add(tex1);
            norm.Add(norm1);
            mat.Add(matIndex);
            // The new vertex's index equals its position in vert, since doneMap and vert grow
            // together.
            indices.Add(doneMap.Count - 1);
        }

        return new MeshDataBase(vert, tex, norm, indices, mat, materials);
    }
}
