using System;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace SoldeTo
{
	class Utility
	{

		public const string path = "/SolsaDex";
		/// <summary>
		/// Written by Createconfig, and used when a stored port fails the checks in Readconfig.
		/// </summary>
		public const Int32 defaultPort = 14820;
		public const string appfileName = "SolsaDex";

		/// <summary>
		/// GetHicon makes each icon handle from its embedded bitmap when the class is first used.
		/// </summary>
		public static IntPtr Normal_32x32=VELTEVIK.Properties.Resources.TDKAgen_HawkEye_32x32.GetHicon();
		public static IntPtr Error_32x32=VELTEVIK.Properties.Resources.TDKAgen_HawkEye_Error_32x32.GetHicon();
        public static IntPtr Online_32x32 =VELTEVIK.Properties.Resources.TDKAgen_HawkEye_Online_32x32.GetHicon();
        public static IntPtr Pause_32x32 =VELTEVIK.Properties.Resources.TDKAgen_HawkEye_Pause_32x32.GetHicon();

		/// <summary>
		/// True only for a non-empty string in which every character is a decimal digit, so signs,
		/// spaces and "" are rejected.
		/// </summary>
		private static bool isNumber(string s)
		{
			for (int i = 0; i < s.Length; i++)
				if (!Char.IsDigit(s[i])) return false;
			return s.Length > 0;
		}

		/// Version
		
		public static string GetProductname()
		{
			return Application.ProductName;
		}
		public static string GetProductVersion()
		{
			System.Reflection.AssemblyName assemblyName=System.Reflection.Assembly.GetExecutingAssembly().GetName();
			string str="";
			str+=assemblyName.Version.Major.ToString()+"."+assemblyName.Version.Minor.ToString()+"."+assemblyName.Version.Build.ToString();
			if(assemblyName.Version.Revision!=0)
			{
				str+=" rc"+assemblyName.Version.Revision.ToString();
			}
			return str;
		}

		/// <summary>
		/// Opened writable when the class initializes. OpenSubKey returns null if the key does not
		/// exist.
		/// </summary>
		public static Microsoft.Win32.RegistryKey registry = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);


		/// <summary>
		/// Writes the default file: name:version, Port:14820, AutoStart:1 and AutoupdateLicense:1,
		/// joined by CRLF with no trailing newline. UTF8Encoding(true) affects only the preamble,
		/// so GetBytes adds no byte order mark.
		/// </summary>
		public static void Createconfig( string fileName)
		{
			try
			{

				using (FileStream fs = File.Create(fileName))
				{
					Byte[] info = new UTF8Encoding(true).GetBytes(GetProductname()+":"+GetProductVersion());
					// Add appname to the file.
					fs.Write(info, 0, info.Length);

					info = new UTF8Encoding(true).GetBytes("\r\nPort:"+defaultPort.ToString());
					// Add Port to the file.
					fs.Write(info, 0, info.Length);
					info = new UTF8Encoding(true).GetBytes("\r\nAutoStart:1");
					// Add autostart to the file.
					fs.Write(info, 0, info.Length);
					info = new UTF8Encoding(true).GetBytes("\r\nAutoupdateLicense:1");
					// Add autoupdatelicense to the file.
					fs.Write(info, 0, info.Length);
					fs.Close();
					fs.Dispose();
				}

			}
			catch (Exception e)
			{
				if (VELTEVIK.@global.debugFlag)
					Console.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// Writes the same four keys as Createconfig, using the caller's values unchecked, each
		/// followed by a newline.
		/// </summary>
		public static void Saveconfig( string fileName, string Port , string autoRunbit, string AutoUpdateLicense)
		{
			try
			{

				using (StreamWriter outputFile = new StreamWriter(fileName))
				{
					outputFile.WriteLine(GetProductname()+":"+GetProductVersion());
					outputFile.WriteLine("Port:"+Port);
					outputFile.WriteLine("AutoStart:"+autoRunbit); //Add autostart to the file
					outputFile.WriteLine("AutoupdateLicense:"+AutoUpdateLicense); //Add autoupdatelicense to the file
					outputFile.Close();
					outputFile.Dispose();
				}

			}
			catch (Exception e)
			{
				if (VELTEVIK.@global.debugFlag)
					Console.WriteLine(e.ToString());
			}

		}

		/// <summary>
		/// Expects this line order: name:version, Port, AutoStart, AutoupdateLicense. Each value is
		/// taken as the part after the first ':'.
		/// </summary>
		public static void Readconfig( string fileName)
		{
			try
			{

				using (StreamReader sr = File.OpenText(fileName))
				{
					Int32 i = 0;
					// Holds four lines plus the null that ends the loop.
					string[] info= new string[5];
					while ((info[i] = sr.ReadLine()) != null)
					{
						i++;
					}
					sr.Close();
					sr.Dispose();

					string[] appinfo = info[0].Split(':');
					// When the product name differs, nothing is read and the globals keep their
					// current values.
					if(appinfo[0]==Application.ProductName)
					{
						if(appinfo[1]==GetProductVersion())
						{
							string[] tmpport = info[1].Split(':');
							if (isNumber(tmpport[1]) )
							{
								// "Port:8080" keeps 8080. "Port:0" or "Port:70000" falls back to
								// 14820 and saves that.
								if(Int32.Parse(tmpport[1]) >= 1 && Int32.Parse(tmpport[1]) <=65535)
								{
									VELTEVIK.@global.glport=Int32.Parse(tmpport[1]);

								}
								else
								{
									VELTEVIK.@global.glport=defaultPort;
									// Saveconfig always writes the .conf file beside the
									// executable, which is the same file as fileName only when
									// fileName points there.
									Saveconfig(Application.StartupPath+"\\"+appfileName+".conf",defaultPort.ToString(),VELTEVIK.@global.glAutoRunApp.ToString(),VELTEVIK.@global.AutoUpdateLicense_Flag.ToString());
								}
							}
							else
							{
								VELTEVIK.@global.glport=defaultPort;
								Saveconfig(Application.StartupPath+"\\"+appfileName+".conf", defaultPort.ToString() , VELTEVIK.@global.glAutoRunApp.ToString(),VELTEVIK.@global.AutoUpdateLicense_Flag.ToString());
							}

							// The port is settled first, so the saves below carry the checked
							// glport.
							string[] apprunstart = info[2].Split(':');
							if (isNumber(apprunstart[1]) )
							{
								// Only "0" and "1" are kept. Other digits, such as "2", set 1 and
								// save AutoStart:1.
								if(apprunstart[1] !="0" && apprunstart[1]!="1")
								{
									Saveconfig(Application.StartupPath+"\\"+appfileName+".conf",VELTEVIK.@global.glport.ToString(),"1",VELTEVIK.@global.AutoUpdateLicense_Flag.ToString());
									VELTEVIK.@global.glAutoRunApp=1;
								}
								else
								{
									VELTEVIK.@global.glAutoRunApp=Int32.Parse(apprunstart[1]);
								}
							}
							else
							{
								Saveconfig(Application.StartupPath+"\\"+appfileName+".conf", VELTEVIK.@global.glport.ToString(),"1",VELTEVIK.@global.AutoUpdateLicense_Flag.ToString());
								VELTEVIK.@global.glAutoRunApp=1;
							}

							// Follows the same 0/1 rule. Its saves reuse the glport and
							// glAutoRunApp values settled above.
							string[] AutoUpdateLicense = info[3].Split(':');
							if (isNumber(AutoUpdateLicense[1]))
							{
								if (AutoUpdateLicense[1] != "0" && AutoUpdateLicense[1] != "1")
								{
									Saveconfig(Application.StartupPath + "\\" + appfileName + ".conf", VELTEVIK.@global.glport.ToString(), VELTEVIK.@global.glAutoRunApp.ToString(), "1");
									VELTEVIK.@global.AutoUpdateLicense_Flag = 1;
								}
								else
								{
									VELTEVIK.@global.AutoUpdateLicense_Flag = Int32.Parse(AutoUpdateLicense[1]);
								}
							}
							else
							{
								Saveconfig(Application.StartupPath + "\\" + appfileName + ".conf", VELTEVIK.@global.glport.ToString(), VELTEVIK.@global.glAutoRunApp.ToString(), "1");
								VELTEVIK.@global.AutoUpdateLicense_Flag = 1;
							}
						}
						else
						{
							// The recreated file holds the running version, so the second read
							// takes the version-match branch.
							Createconfig(fileName);
							Readconfig(fileName);
						}
					}
				}
			}
			catch (Exception e)
			{
				if (VELTEVIK.@global.debugFlag)
					Console.WriteLine(e.ToString());
			}
		}
	}


}
