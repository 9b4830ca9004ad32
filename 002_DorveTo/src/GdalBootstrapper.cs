/*
 * Configures PROJ and GDAL from the folders in PathConfig, registers the GDAL drivers and then
 * refreshes an injected target once setup is done. The private helpers each launch proj.exe as a
 * child process with its own environment, and collect its standard output and error on background
 * tasks. After a fixed three-second sleep they return a string of whatever text has arrived by
 * then.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OSGeo.OSR;

internal sealed class GdalBootstrapper : HeaderView
{
	/// <summary>
	/// Receives Refresh after GDAL setup, so it runs only once paths and drivers are configured.
	/// </summary>
	private readonly IRefreshable2 refreshTarget;

	public GdalBootstrapper(IRefreshable2 execution)
	{
		refreshTarget = execution;
	}

	/// <summary>
	/// The config options are set before AllRegister so that driver registration sees GDAL_DATA,
	/// GDAL_DRIVER_PATH and PROJ_LIB.
	/// </summary>
	void HeaderView.PrepareForSequentialProcessing()
	{
		string pathPoint = System.Environment.GetEnvironmentVariable("PATH");
		pathPoint = PathConfig.AppExecutableFolder + ";" + pathPoint;
		// The search path comes from GetProj4DataFolder(), while PROJ_LIB below uses the
		// Proj4DataDirectory property, so these are two separate PathConfig members.
		global::OSGeo.OSR.Osr.SetPROJSearchPath(PathConfig.GetProj4DataFolder());
		global::OSGeo.OSR.Osr.SetPROJEnableNetwork(true);
		global::OSGeo.GDAL.Gdal.SetConfigOption("GDAL_DATA", PathConfig.GdalDataDirectory);
		global::OSGeo.GDAL.Gdal.SetConfigOption("GDAL_DRIVER_PATH", PathConfig.GdalDriverDirectory);
		global::OSGeo.GDAL.Gdal.SetConfigOption("PROJ_LIB", PathConfig.Proj4DataDirectory);

		try
		{
			global::OSGeo.GDAL.Gdal.AllRegister();
		}
		catch (Exception e)
		{
			// A registration failure whose message contains "NETCDF" is dropped silently. Every
			// other exception is passed to ExceptionReporter.LogError and setup continues.
			if (!e.Message.Contains("NETCDF"))
			{
				ExceptionReporter.LogError(e, false);
			}
		}

		// Reached whether or not AllRegister threw, because the catch never rethrows.
		refreshTarget.Refresh();
	}

	#region 内部函数 处理坐标转换相关
	/// <summary>
	/// 测试proj4的版本
	/// </summary>
	private void TestProj4Version()
	{
		// An empty argument string starts proj.exe with no arguments, and the returned text is
		// discarded.
		string response = ExecuteProj4Command("");

	}

	/// <summary>
	/// 测试基础投影转换
	/// </summary>
	private void Test_Proj4_Transformations()
	{
		// 创建坐标系 - 使用WKT格式
		SpatialReference spatialSrc = new SpatialReference("GEOGCS[\"WGS 84\",DATUM[\"WGS_1984\",SPHEROID[\"WGS 84\",6378137,298.257223563,AUTHORITY[\"EPSG\",7030]],AUTHORITY[\"EPSG\",6326]],PRIMEM[\"Greenwich\",0,AUTHORITY[\"EPSG\",8901]],UNIT[\"degree\",0.0174532925199433,AUTHORITY[\"EPSG\",9122]],AXIS[\"Latitude\",NORTH],AXIS[\"Longitude\",EAST],AUTHORITY[\"EPSG\",4326]]");
		// Traditional GIS order makes coordinates x = longitude and y = latitude, even though the
		// WKT declares latitude as the first axis.
		spatialSrc.SetAxisMappingStrategy(AxisMappingStrategy.OAMS_TRADITIONAL_GIS_ORDER);
		int spatialSrcCode = spatialSrc.PromoteTo3D("gevrevrver");

	}

	/// <summary>
	/// 综合测试函数
	/// </summary>
	private void RunAllTests()
	{
		// These strings become the child's command-line arguments. The coordinates themselves are
		// written to standard input from x, y and h.
		string latLon = "5.21 50.95 170";
		string lonLat = string.Empty;
		string projected = string.Empty;
		double x = 5.21;
		double y = 50.95;
		double h = 170.0;

		// 执行转换
		TransformCoordinate(latLon, x, y, h, true);
		// lonLat is empty, so this second call differs from the first only in passing no
		// command-line arguments.
		TransformCoordinate(lonLat, x, y, h, true);

		double sx = 209114.01;
		double sy = 182526.32;
		double sh = 126.71;
		// With isLatLon false the input line keeps x first, for example "209114.01 182526.32
		// 126.71".
		TransformCoordinate(projected, sx, sy, sh, false);

	}

	/// <summary>
	/// 运行Proj4命令并返回输出
	/// </summary>
	/// <param name="arguments">命令行参数</param>
	/// <returns>proj4输出结果</returns>
	private string ExecuteProj4Command(string arguments)
	{
		// 获取Proj4可执行文件路径
		string proj4ExePath = System.IO.Path.Combine(PathConfig.AppExecutableFolder, "proj.exe");

		// 创建进程启动信息
		ProcessStartInfo startInfo = new ProcessStartInfo
		{
			FileName = proj4ExePath,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
			CreateNoWindow = true,
			Arguments = arguments,
		};
		// 环境变量（避免依赖全局设置）
		startInfo.EnvironmentVariables["GDAL_DATA"] = PathConfig.GdalDataDirectory;
		// PATH is replaced rather than extended, so the child process searches only
		// NativeLibraryFolder.
		startInfo.EnvironmentVariables["PROJ_LIB"] = PathConfig.GetProj4DataFolder();
		startInfo.EnvironmentVariables["PATH"] = PathConfig.NativeLibraryFolder;
		// 强制 UTF-8 编码
		startInfo.EnvironmentVariables["LC_ALL"] = "C.UTF-8";

		// 创建并启动进程
		Process process = new Process
		{
			StartInfo = startInfo,
			EnableRaisingEvents = true
		};
		// Disposing on return can happen while the reader tasks are still running, because nothing
		// waits for them.
		using (process)
		{
			string standardOutput = string.Empty;
			string errorOutput = string.Empty;

			// Reads one character at a time and appends each to the captured string. If Read
			// throws, the character stays -1, which ends the inner loop, and the outer loop checks
			// EndOfStream again.
			void ReadStream(bool isError)
			{
				StreamReader reader = isError ? process.StandardError : process.StandardOutput;
				using (reader)
				{
					while (!reader.EndOfStream)
					{
						int character = -1;
						try
						{
							character = reader.Read();
						}
						catch (Exception)
						{
						}

						while (character >= 0)
						{
							if (isError)
								errorOutput += ((char)character).ToString();
							else
								standardOutput += ((char)character).ToString();

							character = -1;
							try
							{
								character = reader.Read();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

			// The process must be started before its StandardOutput and StandardError can be
			// accessed by the readers.
			process.Start();

			// 异步读取输出和错误，避免死锁
			Task.Run(() => ReadStream(false));  // 读取标准输出
			// Neither task is awaited, so the returned text holds only what arrived within the
			// three-second sleep.
			Task.Run(() => ReadStream(true));   // 读取标准错误

			// 同步等待3秒
			Thread.Sleep(3000);

			// 处理输出结果
			return $"Output: {standardOutput}\n\nError: {errorOutput}";

		}
	}

	/// <summary>
	/// Writes one coordinate line to the child's input, waits three seconds, kills the process and
	/// returns the captured text. The return value does not show whether the transformation
	/// finished.
	/// </summary>
	private string TransformCoordinate(string arguments, double x, double y, double h, bool isLatLon)
	{
		string transformExePath = System.IO.Path.Combine(PathConfig.AppExecutableFolder, "proj.exe");

		ProcessStartInfo startInfo = new ProcessStartInfo();
		startInfo.FileName = transformExePath;
		startInfo.RedirectStandardInput = true;
		startInfo.RedirectStandardOutput = true;
		startInfo.RedirectStandardError = true;
		startInfo.UseShellExecute = false;
		startInfo.CreateNoWindow = true;
		startInfo.Arguments = arguments;
		startInfo.EnvironmentVariables["GDAL_DATA"] = PathConfig.GdalDataDirectory;
		startInfo.EnvironmentVariables["PROJ_LIB"] = PathConfig.GetProj4DataFolder();
		startInfo.EnvironmentVariables["PATH"] = PathConfig.NativeLibraryFolder;
		startInfo.EnvironmentVariables["LC_ALL"] = "C.UTF-8";

		Process process = new Process();
		process.StartInfo = startInfo;
		process.EnableRaisingEvents = true;

		using (process)
		{
			process.Start();

			// 根据输入格式写入数据
			string input = isLatLon
				? string.Format("{0} {1} {2}", y, x, h)
				: string.Format("{0} {1} {2}", x, y, h);
			// The text is formatted with the current culture, so with a comma decimal separator
			// 50.95 becomes "50,95". With isLatLon true the order is y x h, giving "50.95 5.21
			// 170". The write is not awaited.
			process.StandardInput.WriteLineAsync(input);

			string standardOutput = string.Empty;
			string errorOutput = string.Empty;

			void ReadStream(bool isError)
			{
				StreamReader reader = isError ? process.StandardError : process.StandardOutput;
				using (reader)
				{
					while (!reader.EndOfStream)
					{
						int character = -1;
						try
						{
							character = reader.Read();
						}
						catch (Exception)
						{
						}

						while (character >= 0)
						{
							if (isError)
								errorOutput += ((char)character).ToString();
							else
								standardOutput += ((char)character).ToString();

							character = -1;
							try
							{
								character = reader.Read();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}

			Task.Run(() => ReadStream(false));
			Task.Run(() => ReadStream(true));

			Thread.Sleep(3000);
			// Kill ends the child after the fixed wait, whether or not it has produced output.
			process.Kill();

			return $"Output: {standardOutput}\n\nError: {errorOutput}";
		}
	}
	#endregion

}
