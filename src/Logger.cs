/*
 * Appends timestamped lines to one log file for the process. The first Log or Init call builds the
 * single Logger, which uses -logpath if given and otherwise a fixed file in a subfolder of the
 * common application data directory. The constructor checks that the file can be opened and then
 * writes the full command line with any password masked. Each Log call reopens the file for
 * appending, retries while another process holds it, writes one line and closes the file. Any
 * failure to set up the log reaches the caller as LogfileException.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

namespace ActivationTool
{
    /// <summary>
    /// This exception carries no message and is raised whenever the log path fails validation or
    /// the file cannot be opened or created.
    /// </summary>
    internal class LogfileException : System.Exception
    {
        internal LogfileException()
        {
        }
    }

    internal class Logger
    {
        /// <summary>
        /// With 10 tries 100 ms apart, a file held by another process delays a write by about one
        /// second before the attempt is given up.
        /// </summary>
        const int MaxAttempts = 10;
        const int SleepTime = 100;
        /// <summary>
        /// This is the Win32 sharing-violation code, which is compared with the low 16 bits of the
        /// exception's HRESULT.
        /// </summary>
        const int SharingViolation = 32;

        private string m_LogPath;

        private Logger()
        {
            FileStream fs = null;
            // OpenLogfile throws rather than returning null, so a -logpath that cannot be opened
            // ends construction with that exception, and the default path is tried only when no
            // -logpath was given.
            if (!String.IsNullOrEmpty(CommandlineArgs.LogPath))
            {
                m_LogPath = CommandlineArgs.LogPath;
                fs = OpenLogfile();
                fs.Close();
            }

            if (fs == null)
            {
                // Any failure on the default path is swallowed here and leaves fs null, which the
                // check just below reports.
                try
                {
                    string directory = String.Format(@"{0}\{1}",
                                                     Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                     "Obnevio");
                    if (!File.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    m_LogPath = String.Format("{0}\\{1}",
                                              directory,
                                              "LFActivationLog.txt");
                    fs = OpenLogfile();
                    fs.Close();
                }
                catch (Exception)
                {
                }
            }
            if (fs == null)
            {
                throw new LogfileException();
            }
            string command = CommandlineArgs.FullCommand;
            // The password is masked in the logged command; for example, '... -username u
            // -password p1' is logged as '... -username u -password ********'.
            if (command != null && !String.IsNullOrEmpty(CommandlineArgs.Password))
            {
                command = command.Replace(String.Format(" -password {0}", CommandlineArgs.Password), " -password ********");
            }
            LogToFile(command);
        }

        private FileStream OpenLogfile()
        {
            if (!Utils.ValidateFilePath(m_LogPath))
            {
                throw new LogfileException();
            }
            for (int i = 0; i < MaxAttempts; ++i)
            {
                try
                {
                    return File.Open(m_LogPath, FileMode.Append, FileAccess.Write, FileShare.Read);
                }
                catch (Exception e)
                {
                    // Only a sharing violation is retried; any other error throws LogfileException
                    // at once, and so does running out of attempts.
                    if ((Marshal.GetHRForException(e) & 0xFFFF) == SharingViolation)
                    {
                        Thread.Sleep(SleepTime);
                    }
                    else
                    {
                        throw new LogfileException();
                    }
                }
            }
            throw new LogfileException();
        }

        private void LogToFile(string msg)
        {
            FileStream fs = null;
            try
            {
                fs = OpenLogfile();

                UTF8Encoding ue = new UTF8Encoding();
                // Each line holds the UTC time, a colon, the message and the process ID in
                // parentheses, for example 'started(1234)'.
                Byte[] buffer = ue.GetBytes(String.Format("{0}: {1}({2})\r\n", DateTime.UtcNow.ToString(), msg, Process.GetCurrentProcess().Id));
                fs.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Opening and closing the file for each message means nothing stays locked between writes.
        /// </summary>
        internal static void Log(string msg)
        {
            Init().LogToFile(msg);
        }

        /// <summary>
        /// A failed type initializer fails the same way on every later access, so once setup has
        /// failed each later Log call rethrows that same exception.
        /// </summary>
        internal static Logger Init()
        {
            try
            {
                return ThreadGuard.Instance;
            }
            catch (TypeInitializationException e)
            {
                // The constructor's LogfileException reaches the caller wrapped by the type
                // initializer.
                throw e.InnerException;
            }
        }

        private class ThreadGuard
        {
            // The explicit static constructor keeps the instance from being built before its
            // first use.
            static ThreadGuard()
            {
            }

            internal static readonly Logger Instance = new Logger();
        }
    }
}
