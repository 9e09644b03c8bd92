/*
 * Sends log lines to the write end of an anonymous pipe whose handle is passed in. SetHandle must
 * run first, and until it succeeds LogMsg drops every message.
 */
using System;
using System.IO.Pipes;
using System.IO;
using Microsoft.Win32.SafeHandles;


namespace EvdeVik.Utilities
{
	public class AppLog
	{
        private static SafePipeHandle s_LogPipeHandle;
        static AnonymousPipeClientStream LogStream;

        public static void SetHandle(IntPtr nWriteHandle)
        {
            // ownsHandle is false, so the handle is not closed when this wrapper is released.
            s_LogPipeHandle = new SafePipeHandle(nWriteHandle, false);
            try
            {
                LogStream = new AnonymousPipeClientStream(PipeDirection.Out, s_LogPipeHandle);
            }
            catch (Exception)
            {

            }
        }

        public static void LogMsg(string szMessage)
        {
            if( s_LogPipeHandle == null)
            {
                return;
            }

            if (LogStream == null)
            {
                return ;
            }

            try
            {
                if (LogStream.CanWrite == true)
                {
                    // The writer is flushed but not disposed, because disposing a StreamWriter
                    // closes the pipe stream beneath it.
                    StreamWriter hr = new StreamWriter(LogStream);
                    hr.Write(szMessage);
                    hr.Write("\r\n");
                    hr.Flush();
                }
            }
            catch (Exception)
            {
            }
        }
	}
}
