using System;
using System.Collections.Generic;
using DorveTo.Core.Common.Facade;

/// <summary>
///  Implements a custom hardware shader manager for this program.
/// </summary>
internal sealed class ShaderProgramLoader : IVersionComparer
{
	private readonly IIntegerCommands commands;
	private readonly Dictionary<string, Tuple<string, Action<int>>> directives;

	// Constructor, Destructor -----------------------------------------------------

	/// <summary>
	/// Constructor to create hook into GL state class.
	/// </summary>
	public ShaderProgramLoader(IIntegerCommands hookee)
	{
		this.commands = hookee;
		this.directives = this.CreateDirectives();
	}


	// Methods ---------------------------------------------------------------------

	/// <summary>
	/// Compile a shader and link it to the program to create a executable shader.
	/// </summary>
	/// <param name="fragmentShader">Fragment Shader</param>
	/// <param name="vertexShader">Vertex Shader</param>
	/// <param name="geometryShader">Geometry Shader (optional)</param>
	int IVersionComparer.CompareVersions(string vertexShader, string fragmentShader, string geometryShader)
	{
		// Vertex and fragment shaders are always required; only the geometry stage is optional.
		bool hasGeometryShader = !string.IsNullOrEmpty(geometryShader);

		int vertex = GlApi.CreateShader(ShaderType.VertexShader);
		int fragment = GlApi.CreateShader(ShaderType.FragmentShader);
		// A null or empty geometry name means no geometry stage; -1 marks the unused handle and
		// every later use is guarded by hasGeometryShader.
		int geometry = hasGeometryShader ? GlApi.CreateShader(ShaderType.GeometryShader) : -1;

		List<Action<int>> comms = new List<Action<int>>();
		List<Action<int>> tmpComs;

		tmpComs = this.CompileShader(vertex, vertexShader);
		comms.AddRange(tmpComs);
		tmpComs = this.CompileShader(fragment, fragmentShader);
		comms.AddRange(tmpComs);

		if (hasGeometryShader)
		{
			tmpComs = this.CompileShader(geometry, geometryShader);
			comms.AddRange(tmpComs);
		}

		int shader = GlApi.CreateProgram();

		// Link program.
		GlApi.AttachShader(shader, vertex);
		GlApi.AttachShader(shader, fragment);

		if (hasGeometryShader)
			GlApi.AttachShader(shader, geometry);

		GlApi.LinkProgram(shader);

		GlApi.GetProgram(shader, ProgramParameter.LinkStatus, out int loadResult);
		// A link status of 1 means success; any other value throws with the info log and all three
		// sources so the failing combination can be traced.
		if (loadResult != 1)
		{
			var logError = GlApi.GetProgramInfoLog(shader);
			throw new Exception($"Failed to link shaders: {logError}\n{vertexShader}\n{fragmentShader}\n{geometryShader}");
		}

		// Shaders are detached and deleted once linked; the program keeps its own linked code, so
		// the shader objects are no longer needed.
		GlApi.DetachShader(shader, vertex);
		GlApi.DetachShader(shader, fragment);
		GlApi.DeleteShader(vertex);
		GlApi.DeleteShader(fragment);

		if (hasGeometryShader)
		{
			GlApi.DetachShader(shader, geometry);
			GlApi.DeleteShader(geometry);
		}

		// Setup actions run only after a successful link, because they need the finished program
		// handle; the same action can run more than once if several shaders used its tag.
		foreach (var ac in comms)
		{
			ac(shader);
		}
		
		return shader;
	}

	private static string ReadShaderResource(string subPath)
	{
		string resourceDir = "DorveTo.Render.Resources.Shaders.";

		return ResourceFacade.ReadLocalEmbeddedResourceAsString(subPath, resourceDir);
	}

	/// <summary>
	/// Get dictionary to tags and how they are replaced.
	/// </summary>
	private Dictionary<string, Tuple<string, Action<int>>> CreateDirectives()
	{
		// All snippets are read once at construction, so each build reuses the same text instead
		// of reading resources again.
		string loadIncludeDir = ReadShaderResource("OpenGL.ShaderIncludes.");

		Dictionary<string, Tuple<string, Action<int>>> ret = new Dictionary<string, Tuple<string, Action<int>>>
		{
			{
				"</cpp:include>", new Tuple<string, Action<int>>(loadIncludeDir,
				(int p) => { this.commands.SetMode(p); })
			},
			{
				"<cpp:include>", new Tuple<string, Action<int>>(ReadShaderResource(StringResolver.ResolveString(-1973131604)),
				delegate(int p) { })
			},
		};

		string thirdDir = ReadShaderResource(StringResolver.ResolveString(-1973131774));

		ret.Add(StringResolver.ResolveString(-1973131735), new Tuple<string, Action<int>>(thirdDir,
			delegate(int p) { }));

		string cppDefIncludeDir = ReadShaderResource("OpenGL.ShaderDefines.");

		ret.Add("</cpp:define>", new Tuple<string, Action<int>>(cppDefIncludeDir,
			delegate(int pr) { this.commands.SetLevel(pr); } ));

		string fifthDir = ReadShaderResource(StringResolver.ResolveString(-1973131373));

		ret.Add(StringResolver.ResolveString(-1973131333), new Tuple<string, Action<int>>(fifthDir,
			this.ForwardCommandA));

		string sixthDir = ReadShaderResource(StringResolver.ResolveString(-1973131420));

		ret.Add(StringResolver.ResolveString(-1973131508), new Tuple<string, Action<int>>(sixthDir,
			this.ForwardCommandB));

		string seventhDir = ReadShaderResource(StringResolver.ResolveString(-1973131483));

		ret.Add(StringResolver.ResolveString(-1973135158), new Tuple<string, Action<int>>(seventhDir,
			delegate(int pr) { this.commands.SetOffset(pr); } ));

		return ret;
	}

	/// <summary>
	/// Check anything to see if it has any directives, if so, handle them before passing back text.
	/// </summary>
	private Tuple<string, List<Action<int>>> ProcessDirectives(string input)
	{
		var comms = new List<Action<int>>();

		// Order of the dictionary decides replacement order, so a snippet inserted by an earlier
		// tag can itself contain a later tag and be expanded too.
		foreach (KeyValuePair<string, Tuple<string, Action<int>>> durdur in this.directives)
		{
			var searchVar = durdur.Key;
			var replaceVar = durdur.Value.Item1;

			string append = input.Replace(searchVar, replaceVar);

			// A tag's setup action is queued only when its tag actually occurred; a tag appearing
			// several times still queues its action once per shader.
			if (append != input)
			{
				comms.Add(durdur.Value.Item2);
			}

			input = append;
		}

		return new Tuple<string, List<Action<int>>>(input, comms);
	}

	/// <summary>
	/// Compile individual shader from path.
	/// </summary>
	private List<Action<int>> CompileShader(int shaderID, string shader)
	{
		// The shader name is a path relative to the shader resource directory, prefixed before
		// reading.
		string loadedShaderSource = StringResolver.ResolveString(-1973135136) + shader;

		string loadedShaderSource2 = ReadShaderResource(loadedShaderSource);

		var reso = this.ProcessDirectives(loadedShaderSource2);

		GlApi.ShaderSource(shaderID, reso.Item1);

		GlApi.CompileShader(shaderID);

		GlApi.GetShader(shaderID, ShaderParameter.CompileStatus, out int loadResult);
		// Compile failure throws before the program is created, so the shader objects made so far
		// are not deleted on this path.
		if (loadResult != 1)
		{
			var logError = GlApi.GetShaderInfoLog(shaderID);
			throw new Exception($"Failed to compile: {logError}{Environment.NewLine}{shader}");
		}

		return reso.Item2;
	}
	
	/// <summary>
	/// Forwards the program to the command hook.
	/// </summary>
	/// <param name="program">Program affected.</param>
	private void ForwardCommandA(int program)
	{
		this.commands.SetIndex(program);
	}

	/// <summary>
	/// Forwards the program to the command hook.
	/// </summary>
	/// <param name="program">Program affected.</param>
	private void ForwardCommandB(int program)
	{
		this.commands.SetCount(program);
	}
}
