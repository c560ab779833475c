/*
 * Base for import processes that turn one source file into output in a folder. A subclass either
 * reads the whole source into m_File with TryLoadFile, or starts an external converter with
 * RunCLConversion and polls IsCLConversionRunning until the converter's exit handler clears the
 * flag. That handler writes standard output and then error output to process_output.txt beside the
 * converter executable, logs the standard output, and disposes the process.
 */
using System.IO;
using UnityEngine;
using Daltavio.Processes;

namespace WorldBuilder.AssetManagment.Processes
{
    public abstract class AssetImportProcess : Process
    {
        /// <summary>
        /// Both paths are fixed by the constructor; m_File stays null until TryLoadFile succeeds.
        /// </summary>
        protected string m_FilePath;
        protected string m_OutputPath;
        protected byte[] m_File;

        /// <summary>
        /// Poll after RunCLConversion; it turns false once the Exited handler finishes or when
        /// starting failed.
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
        /// <summary>
        /// A missing file returns false without logging; a failed read logs the exception and
        /// returns false.
        /// </summary>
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
        /// fails, the error is logged and the running flag is cleared.
        /// </summary>
        protected void RunCLConversion(string appPath, string args)
        {

            try
            {
                if (!Directory.Exists(m_OutputPath))
                    Directory.CreateDirectory(m_OutputPath);

                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(appPath, args);
                // Redirecting output requires UseShellExecute to be false.
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;

                // Create the process
                System.Diagnostics.Process convertionProcess = new System.Diagnostics.Process();
                convertionProcess.StartInfo = startInfo;
                // Without this the Exited event is never raised.
                convertionProcess.EnableRaisingEvents = true;

                // Write the output to a text file
                string appDirectory = Path.GetDirectoryName(appPath);
                // If appPath has no directory part, GetDirectoryName returns an empty string and
                // the log lands in the working directory.
                string outputFilePath = Path.Combine(appDirectory, "process_output.txt");

                // Output is collected while the converter runs, so a large output cannot fill the
                // pipe and stall it.
                System.Text.StringBuilder output = new System.Text.StringBuilder();
                System.Text.StringBuilder error = new System.Text.StringBuilder();
                convertionProcess.OutputDataReceived += (sender, e) => { if (e.Data != null) output.AppendLine(e.Data); };
                convertionProcess.ErrorDataReceived += (sender, e) => { if (e.Data != null) error.AppendLine(e.Data); };

                //On App finished
                convertionProcess.Exited += (sender, e) =>
                {
                    // Waits until the collected output is complete.
                    convertionProcess.WaitForExit();

                    // Overwrites any log from an earlier run.
                    File.WriteAllText(outputFilePath, output.ToString());
                    File.AppendAllText(outputFilePath, error.ToString());

                    Debug.Log(output.ToString());
                    convertionProcess.Dispose();
                    m_IsCLConversionRunning = false;
                };

                // Set before Start, because the Exited handler can run on a thread-pool thread as
                // soon as the converter exits, and its false must be the last write.
                m_IsCLConversionRunning = true;
                //Start the process
                convertionProcess.Start();
                // These asynchronous reads may only begin after Start.
                convertionProcess.BeginOutputReadLine();
                convertionProcess.BeginErrorReadLine();

            }
            catch (System.Exception e)
            {
                Debug.LogError("An error occurred while converting file: " + e.Message + "\nPath: " + m_FilePath);
                m_IsCLConversionRunning = false;
            }
        }
        protected string GetApplicationPath()
        {
            // Keeps a relative '..' segment with a trailing slash, so a file name can be appended
            // directly.
            return Application.dataPath + "/../";
        }
    }
}
