using System.IO;
using UnityEngine;
using Daltavio.Processes;

namespace WorldBuilder.AssetManagment.Processes
{
    /// <summary>
    /// Base for importing one file into an output folder, with an optional external command-line
    /// converter.
    /// </summary>
    public abstract class AssetImportProcess : Process
    {
        protected string m_FilePath;
        protected string m_OutputPath;
        protected byte[] m_File;

        /// <summary>
        /// Stays true while an external converter runs; subclasses poll it to wait.
        /// </summary>
        protected bool IsCLConversionRunning()
        {
            return m_IsCLConversionRunning;
        }

        bool m_IsCLConversionRunning = false;
        public AssetImportProcess(string filePath, string outputPath)
        {
            m_FilePath = filePath;
            m_OutputPath = outputPath;
        }
        protected bool TryLoadFile()
        {
            if (!File.Exists(m_FilePath))
            {
                return false;
            }
            else
            {
                //read file
                try
                {
                    m_File = File.ReadAllBytes(m_FilePath);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Runs the converter without a window and creates the output folder first. If starting
        /// fails, the running flag may stay true.
        /// </summary>
        protected void RunCLConversion(string appPath, string args)
        {

            try
            {
                if (!Directory.Exists(m_OutputPath))
                    Directory.CreateDirectory(m_OutputPath);

                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(appPath, args);
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                // Create the process
                System.Diagnostics.Process convertionProcess = new System.Diagnostics.Process();
                convertionProcess.StartInfo = startInfo;
                convertionProcess.EnableRaisingEvents = true;

                // Write the output to a text file
                string appDirectory = Path.GetDirectoryName(appPath);
                string outputFilePath = Path.Combine(appDirectory, "process_output.txt");

                
                //On App finished
                convertionProcess.Exited += (obj, e) =>
                {
                    // Output is read only once the process ends; a large output can fill the pipe
                    // and stall the converter before it exits.
                    string output = convertionProcess.StandardOutput.ReadToEnd();

                    File.WriteAllText(outputFilePath, output);
                    File.AppendAllText(outputFilePath, convertionProcess.StandardError.ReadToEnd());

                    Debug.Log(output);
                    m_IsCLConversionRunning = false;
                };

                // Set before Start so a fast exit cannot clear it before it is set.
                m_IsCLConversionRunning = true;
                //Start the process
                convertionProcess.Start();

            }
            catch (System.Exception e)
            {
                Debug.LogError("An error occurred while converting file: " + e.Message + "\nPath: " + m_FilePath);
            }
        }
        /// <summary>
        /// The folder one level above the data folder.
        /// </summary>
        protected string GetApplicationPath()
        {
            return Application.dataPath + "/../";
        }
    }
}
