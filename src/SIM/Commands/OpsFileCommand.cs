/*
 * Shared file operations for the file statements. Most of them work on a ten-slot table of open
 * files in OpsSimGlobal, indexed by zero-based slot, while scripts see slot plus one.
 * GetFileNumber turns a script number into a checked slot, and OpenFile claims a free slot. The
 * other methods look up the slot's file object and either call it directly when it was opened
 * locally, or send a request to the file access service carrying the one-based id. OpenFile raises
 * the global open-file count and CloseFile lowers it again.
 */
using System;
using System.IO;
using Elmetor.Ops.SIM;
using System.Runtime.InteropServices;
using Elmetor.PosCore.Common;
using System.Text;
using Elmetor.PosCore.Extensibility.SIM;

using Elmetor.LES.EGateway;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    /// <summary>
    /// Base for the file statements: each derived command parses its own operands and then calls
    /// these helpers, which keep the slot table and the service's file ids in step.
    /// </summary>
    internal abstract class OpsFileCommand : Elmetor.Ops.SIM.Commands.OpsSimCommand
    {
        /// <summary>
        /// Reads the next number and converts it to a zero-based slot, so script file 1 becomes
        /// slot 0. It rejects an unused or out-of-range slot. It also rejects a read on a
        /// write-only file when checkRead is set, and a write on a read-only file when checkWrite
        /// is set; ReadWrite files pass both checks.
        /// </summary>
        internal int GetFileNumber(SIM::get_value_option_type option, bool checkRead, bool checkWrite)
        {
            int fileNumber = 0;
            EC.get_next_number(ref fileNumber, option);
            // A script value of 0 becomes -1 here and is rejected by VerifyFileNumber.
            fileNumber--;

            VerifyFileNumber(fileNumber);

            if(checkRead && OpsSimGlobal.FileIoOpenFilesTable[fileNumber].Access == FileAccess.Write)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_IOERR_FILE_NOT_OPEN_FOR_READ, EC);
            }

            if (checkWrite && OpsSimGlobal.FileIoOpenFilesTable[fileNumber].Access == FileAccess.Read)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_IOERR_FILE_NOT_OPEN_FOR_WRITE, EC);
            }

            return fileNumber;
        }

        /// <summary>
        /// Accepts only slots 0 through 9 that currently hold a file. The range tests are evaluated
        /// first, so the table is indexed only for slots 0 through 9. A closed slot is null, so a
        /// number used after its close is reported as a bad file number.
        /// </summary>
        internal void VerifyFileNumber(int fileNumber)
        {
            //+ Bug - SIM File Unusable after FClose
            if (fileNumber >= 10 || fileNumber < 0 || OpsSimGlobal.FileIoOpenFilesTable[fileNumber] == null)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_IOERR_BAD_FILE_NUMBER, EC);
            }
            //+ End of Bug - SIM File Unusable after FClose
        }

        /// <summary>
        /// Maps the mode bits to .NET settings. Read together with write or append gives ReadWrite,
        /// and read alone gives Read; any other mask gives Write. Append selects FileMode.Append
        /// and every other case uses FileMode.Open. Example: mode 5 gives ReadWrite with Append,
        /// mode 2 gives Write with Open, and bit 8 plays no part.
        /// </summary>
        internal void GetFileModeAndAccess(int mode, out FileMode fileMode, out FileAccess fileAccess)
        {
            fileAccess = FileAccess.Read;
            fileMode = FileMode.Open;

            // Mode bits: 4 = read, 2 = write, 1 = append.
            if ((mode & 4) != 0 && ((mode & 2) != 0 || (mode & 1) != 0))
            {
                fileAccess = FileAccess.ReadWrite;
            }
            else if ((mode & 4) != 0)
            {
                fileAccess = FileAccess.Read;
            }
            else
            {
                fileAccess = FileAccess.Write;
            }

            if (fileAccess == FileAccess.Write || fileAccess == FileAccess.ReadWrite)
            {
                if ((mode & 1) != 0)
                {
                    fileMode = FileMode.Append;
                }
                else
                {
                    fileMode = FileMode.Open;
                }
            }
            else
            {
                fileMode = FileMode.Open;
            }
        }

        /// <summary>
        /// Claims the lowest free slot and opens the file either directly (local) or by asking the
        /// service to open it under the one-based id. It returns that id on success, or 0 after
        /// clearing the slot again. Only a successful open increments the global count that FOpen
        /// tests.
        /// </summary>
        internal int OpenFile(string fileName, int mode, bool local, bool unicode)
        {
            int fileNumber = 0;

            FileMode fileMode = FileMode.Open;
            FileAccess fileAccess = FileAccess.Read;

            GetFileModeAndAccess(mode, out fileMode, out fileAccess);

            // The file object is built before a slot is known; if every slot is taken it is
            // dropped unopened when the exception below is thrown.
            SimFile simFileTemp = new SimFile(fileName, fileMode, fileAccess, false, unicode);

            // Linear scan for the first empty slot: with slots 0 and 1 in use, the new file gets
            // slot 2 and id 3.
            int i = 0;
            for (; i < 10; i++)
            {
                if (OpsSimGlobal.FileIoOpenFilesTable[i] == null)
                {
                    break;
                }
            }

            if (i >= 10)
            {
                throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_IOERR_MAX_OPEN_FILES, EC);
            }

            // The slot is claimed before opening and is released again below if the open fails.
            OpsSimGlobal.FileIoOpenFilesTable[i] = simFileTemp;

            // The file number the caller sees is the index +1. 
            int fileId = i + 1;

            // A local open succeeds only if the object's own FOpen returns true. LocalFlag then
            // makes the later methods here call the object instead of the service.
            if (local)
            {
                if (simFileTemp.FOpen())
                {
                    fileNumber = i + 1;
                    simFileTemp.LocalFlag = true;
                }
            }
            else
            {
                CSimFOpenReq fileOpenReq = new CSimFOpenReq();
                CSimFOpenRsp fileOpenRsp = new CSimFOpenRsp();

                // Ask the Service to open the file and store it in the Service's file table (hash).
                fileOpenReq.mFileId = (uint)fileId;
                fileOpenReq.mFileName = fileName;
                // The raw mode mask, including the Unicode bit 8, is sent to the service
                // unchanged.
                fileOpenReq.mFileMode = (uint)mode;
                bool timedOutOrServiceDidNotRespond;
                PosCoreResult ipmResult = null;

                PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FOPEN,
                                            fileOpenReq, fileOpenRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                // Success needs a successful transport result, a response body with SIM_SUCCESS
                // status and a non-zero result; any other outcome counts as failure.
                if (ipmResult != null && ipmResult.IsSuccess
                    && fileOpenRsp.mCommonRsp != null
                    && fileOpenRsp.mCommonRsp.mStatus == (int)CSimCommonRsp.SIM_EG_RESULT.SIM_SUCCESS
                    && fileOpenRsp.mCommonRsp.mResult != 0)
                {
                    fileNumber = i + 1;
                }
                else
                {
                    fileNumber = 0;
                }
            }

            if (fileNumber == 0)
            {
                OpsSimGlobal.FileIoOpenFilesTable[i] = null;
            }
            else
            {
                Global.FileIoNumOpenFiles++;
            }

            return fileNumber;
        }

        /// <summary>
        /// Takes a zero-based slot. A local file is closed directly; otherwise a close request is
        /// sent and its response is not examined. The slot is then emptied and the global count
        /// lowered whatever the service returned.
        /// </summary>
        internal void CloseFile(int fileNumber)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            if (simFile != null)
            {
                if (simFile.LocalFlag)
                {
                    simFile.FClose();
                }
                else
                {
                    CSimFCloseReq fileCloseReq = new CSimFCloseReq();
                    CSimFCloseRsp fileCloseRsp = new CSimFCloseRsp();

                    // Converts the slot back to the id used at open, so slot 2 sends id 3.
                    fileCloseReq.mFileId = (uint)fileNumber + 1;

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FCLOSE,
                                                fileCloseReq, fileCloseRsp, out ipmResult, out timedOutOrServiceDidNotRespond);
                }
            }

            OpsSimGlobal.FileIoOpenFilesTable[fileNumber] = null;
            Global.FileIoNumOpenFiles--;
        }

        /// <summary>
        /// Reads a line for its effect on isl_split_line, discards the text and returns only the
        /// byte count.
        /// </summary>
        internal int ReadFile(int fileNumber)
        {
            string data = string.Empty;

            return ReadFile(fileNumber, out data);
        }

        /// <summary>
        /// Reads one line locally or through the service's line-read call, decodes it with the
        /// file's encoding and passes it to isl_split_line with the file I/O separator. It returns
        /// the byte count; data stays empty when no buffer came back.
        /// </summary>
        internal int ReadFile(int fileNumber, out string data)
        {
            // Note that this function actually does an fgets() to read a line from the file.

            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];
            byte[] buffer = null;
            int countToRead = 0;
            data = String.Empty;

            if (simFile != null)
            {
                if (simFile.LocalFlag)
                {
                    countToRead = simFile.FRead(out buffer);
                }
                else
                {
                    CSimFGetsReq fileGetsReq = new CSimFGetsReq();
                    CSimFGetsRsp fileGetsRsp = new CSimFGetsRsp();

                    fileGetsReq.mFileId = (uint)fileNumber + 1;
                    fileGetsReq.mbIsUnicode = simFile.UnicodeFlag;
                    // A zero maximum is sent for line reads; the response's byte count decides how
                    // much of the buffer is decoded.
                    fileGetsReq.mMaxBytesToRead = 0;

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FGETS,
                                                fileGetsReq, fileGetsRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                    // On a failed call the buffer stays null and the count 0, so data remains
                    // empty and nothing is split.
                    if (ipmResult != null && ipmResult.IsSuccess)
                    {
                        buffer = fileGetsRsp.mBuffer;
                        countToRead = fileGetsRsp.mNumOfBytes;
                    }
                }

                // Only the first countToRead bytes are decoded: a 10-byte Unicode line gives 5
                // characters and an ASCII one gives 10. ASCII decoding turns bytes above 127 into
                // '?'.
                if (countToRead >= 0 && buffer != null)
                {
                    if (simFile.UnicodeFlag)
                    {
                        data = System.Text.Encoding.Unicode.GetString(buffer, 0, countToRead);
                    }
                    else
                    {
                        data = System.Text.Encoding.ASCII.GetString(buffer, 0, countToRead);
                    }

                    // Split the line.
                    EC.isl_split_line(data, Global.FileIoSeparator, true);
                }

                buffer = null;
            }
            return countToRead;
        }

        /// <summary>
        /// Reads up to countToRead bytes without splitting, locally or through the service's
        /// block-read call, and decodes them with the file's encoding. It returns the bytes
        /// actually read, or 0 after a failed service call. Data stays empty when no buffer came
        /// back.
        /// </summary>
        internal int ReadFileBuffer(int fileNumber, int countToRead, out string data)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];
            byte[] buffer = null;
            int actualBytesRead = 0;
            data = string.Empty;

            if (simFile != null)
            {
                if (simFile.LocalFlag)
                {
                    actualBytesRead = simFile.FReadBuffer(out buffer, countToRead);
                }
                else
                {
                    CSimFReadReq fileReadReq = new CSimFReadReq();
                    CSimFReadRsp fileReadRsp = new CSimFReadRsp();

                    fileReadReq.mFileId = (uint)fileNumber + 1;
                    fileReadReq.mMaxBytesToRead = countToRead;

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FREAD,
                                                fileReadReq, fileReadRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                    if (ipmResult != null && ipmResult.IsSuccess)
                    {
                        buffer = fileReadRsp.mBuffer;
                        actualBytesRead = fileReadRsp.mNumOfBytes;
                    }
                    else
                    {
                        actualBytesRead = 0;
                        buffer = null;
                    }
                }

                if (actualBytesRead >= 0 && buffer != null)
                {
                    if (simFile.UnicodeFlag)
                    {
                        // An odd byte count cannot form whole UTF-16 characters, so the last byte
                        // decodes as a replacement character.
                        data = System.Text.Encoding.Unicode.GetString(buffer, 0, actualBytesRead);
                    }
                    else
                    {
                        data = System.Text.Encoding.ASCII.GetString(buffer, 0, actualBytesRead);
                    }
                }
            }
            return actualBytesRead;
        }

        /// <summary>
        /// Moves the slot's file to position, either directly or by a seek request. Nothing is
        /// returned and the service's response is not checked.
        /// </summary>
        internal void SeekFile(int fileNumber, int position)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            if (simFile != null)
            {
                if (simFile.LocalFlag)
                {
                    simFile.FSeek(position);
                }
                else
                {
                    CSimFSeekReq fileSeekReq = new CSimFSeekReq();
                    CSimFSeekRsp fileSeekRsp = new CSimFSeekRsp();

                    fileSeekReq.mFileId = (uint)fileNumber + 1;
                    fileSeekReq.mPosition = position;

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FSEEK,
                                                fileSeekReq, fileSeekRsp, out ipmResult, out timedOutOrServiceDidNotRespond);
                }
            }
        }

        /// <summary>
        /// Encodes data as UTF-16 or ASCII according to the file's flag and writes the bytes
        /// locally or through the service. It returns the count from the local write or the
        /// service's result field, which stays 0 for an empty slot or a failed call. Example:
        /// "ab\r\n" is 4 bytes in an ASCII file and 8 in a Unicode one.
        /// </summary>
        internal int WriteFile(int fileNumber, string data)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            int actualBytesWritten = 0;
            int byteCount = 0;

            if (simFile != null)
            {
                // Convert data from Wide (unicode) or Multi-Byte (ansi)
                byte[] buffer = null;
                if (simFile.UnicodeFlag)
                {
                    buffer = System.Text.Encoding.Unicode.GetBytes(data);
                    byteCount = buffer.Length;
                }
                else
                {
                    // Characters outside ASCII are encoded as '?', one byte each.
                    buffer = System.Text.Encoding.ASCII.GetBytes(data);
                    byteCount = buffer.Length;
                }

                if (buffer != null)
                {
                    if (simFile.LocalFlag)
                    {
                        actualBytesWritten = simFile.FWrite(buffer, byteCount);
                    }
                    else
                    {
                        CSimFWriteReq fileWriteReq = new CSimFWriteReq();
                        CSimFWriteRsp fileWriteRsp = new CSimFWriteRsp();

                        fileWriteReq.mFileId = (uint)fileNumber + 1;
                        fileWriteReq.mBuffer = buffer;
                        fileWriteReq.mNumOfBytes = byteCount;

                        bool timedOutOrServiceDidNotRespond;
                        PosCoreResult ipmResult = null;

                        PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FWRITE,
                                                    fileWriteReq, fileWriteRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                        if (ipmResult != null && ipmResult.IsSuccess && fileWriteRsp.mCommonRsp != null)
                        {
                            actualBytesWritten = (int)fileWriteRsp.mCommonRsp.mResult;
                        }

                        // The request's buffer reference is released once the call has returned.
                        fileWriteReq.mBuffer = null;
                    }
                }
            }

            return actualBytesWritten; // Bug - 335246 - SIM returning Zero instead of actual bytes written to FWRITE command
        }

        /// <summary>
        /// Sends a lock request only for non-local files, with each option as a 0 or 1 byte. If the
        /// response carries an error code above zero, that code goes to the file I/O error state.
        /// Otherwise a failed transport result's id is recorded there.
        /// </summary>
        internal void LockFile(int fileNumber, bool preventRead, bool preventWrite, bool nonBlockLock)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            if (simFile != null && !simFile.LocalFlag)
            {
                CSimFLockReq fileLockReq = new CSimFLockReq();
                CSimFLockRsp fileLockRsp = new CSimFLockRsp();

                fileLockReq.mFileId = (uint)fileNumber + 1;
                fileLockReq.mbPreventRead = (byte)(preventRead ? 1 : 0);
                fileLockReq.mbPreventWrite = (byte)(preventWrite ? 1 : 0);
                fileLockReq.mbNonBlocking = (byte)(nonBlockLock ? 1 : 0);

                bool timedOutOrServiceDidNotRespond;
                PosCoreResult ipmResult = null;

                PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FLOCK,
                                            fileLockReq, fileLockRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                if (fileLockRsp.mCommonRsp != null && fileLockRsp.mCommonRsp.mErrorCode > 0)
                {
                    OpsSimGlobal.FileIoError.SetErrno((int)fileLockRsp.mCommonRsp.mErrorCode);
                }
                else if (ipmResult != null && ipmResult.IsFailed)
                {
                    OpsSimGlobal.FileIoError.SetErrno((int)ipmResult.Id);
                }
            }
        }

        /// <summary>
        /// Like LockFile but without options: only non-local files send a request, and its outcome
        /// is neither checked nor recorded.
        /// </summary>
        internal void UnLockFile(int fileNumber)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];

            if (simFile != null && !simFile.LocalFlag)
            {
                CSimFUnlockReq fileUnlockReq = new CSimFUnlockReq();
                CSimFUnlockRsp fileUnlockRsp = new CSimFUnlockRsp();

                fileUnlockReq.mFileId = (uint)fileNumber + 1;

                bool timedOutOrServiceDidNotRespond;
                PosCoreResult ipmResult = null;

                PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FUNLOCK,
                                            fileUnlockReq, fileUnlockRsp, out ipmResult, out timedOutOrServiceDidNotRespond);
            }
        }

        /// <summary>
        /// Downloads a named file from the service and writes the returned bytes to a new local
        /// file. It returns 0 on success. Otherwise it returns, in order of checking, a failed
        /// transport result's id, -1 for a missing response body, the service's non-success status,
        /// or the last Win32 error from the local open or write.
        /// </summary>
        internal int GetFile(string localFileName, string remoteFileName)
        {
            int errorCode;
            CSimFGetFileReq fileGetFileReq = new CSimFGetFileReq();
            CSimFGetFileRsp fileGetFileRsp = new CSimFGetFileRsp();
            fileGetFileReq.mFileName = remoteFileName;
            fileGetFileReq.mParam = 0;
            bool timedOutOrServiceDidNotRespond;
            PosCoreResult ipmResult = null;

            PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FGETFILE,
                                        fileGetFileReq, fileGetFileRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

            if (ipmResult != null && ipmResult.IsFailed)
            {
                errorCode = (int)ipmResult.Id;
            }
            else if (fileGetFileRsp.mCommonRsp == null)
            {
                errorCode = -1;
            }
            else if (fileGetFileRsp.mCommonRsp != null && fileGetFileRsp.mCommonRsp.mStatus != (int)CSimCommonRsp.SIM_EG_RESULT.SIM_SUCCESS)
            {
                errorCode = fileGetFileRsp.mCommonRsp.mStatus;
            }
            else
            {
                // FileMode.Create replaces any existing local file of that name.
                SimFile simFileTemp = new SimFile(localFileName, FileMode.Create, FileAccess.Write, true, true);

                if (simFileTemp.FOpen())
                {
                    // Success requires the local write to report exactly the byte count the
                    // service sent; a shorter write yields the Win32 error instead.
                    if (simFileTemp.FWrite((byte[])fileGetFileRsp.mBuffer, fileGetFileRsp.mNumOfBytes) == fileGetFileRsp.mNumOfBytes)
                    {
                        errorCode = 0;
                    }
                    else
                    {
                        errorCode = Marshal.GetLastWin32Error();
                    }

                    // The local file is closed whether or not the write matched.
                    simFileTemp.FClose();
                }
                else
                {
                    errorCode = Marshal.GetLastWin32Error();
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Sends a whole local file to the service. Returns 0 on success, otherwise a transport id,
        /// -1 when no response body came back, the service status, or a Win32 error.
        /// </summary>
        internal int PutFile(string localFileName, string remoteFileName)
        {
            int errorCode = -1;
            CSimFPutFileReq filePutFileReq = new CSimFPutFileReq();
            CSimFPutFileRsp filePutFileRsp = new CSimFPutFileRsp();
            filePutFileReq.mFileName = remoteFileName;
            filePutFileReq.mParam = 0;

            SimFile simFileTemp = new SimFile(localFileName, FileMode.Open, FileAccess.Read, true, true);

            if (simFileTemp.FOpen())
            {
                int fileSize = 0;

                // The size is the position FTell reports after FSeek(-1); seeking back to 0 makes
                // the read below start at the beginning.
                simFileTemp.FSeek(-1);
                fileSize = simFileTemp.FTell();
                simFileTemp.FSeek(0);

                if (fileSize >= 0)
                {
                    filePutFileReq.mNumOfBytes = fileSize;
					filePutFileReq.mBuffer = new byte[filePutFileReq.mNumOfBytes+1];

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    if (filePutFileReq.mBuffer != null)
                    {
                        // The request is sent only if the read returns exactly fileSize bytes; the
                        // out argument replaces the request's buffer with the one the read filled.
                        if (simFileTemp.FReadBuffer(out filePutFileReq.mBuffer, fileSize) == fileSize)
                        {
                            PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FPUTFILE,
                                                        filePutFileReq, filePutFileRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                            // The result checks follow the same order as GetFile: transport
                            // failure, missing body, non-success status, then 0.
                            if (ipmResult != null && ipmResult.IsFailed)
                            {
                                errorCode = (int)ipmResult.Id;
                            }
                            else if (filePutFileRsp.mCommonRsp == null)
                            {
                                errorCode = -1;
                            }
                            else if (filePutFileRsp.mCommonRsp.mStatus != (int)CSimCommonRsp.SIM_EG_RESULT.SIM_SUCCESS)
                            {
                                errorCode = filePutFileRsp.mCommonRsp.mStatus;
                            }
                            else
                            {
                                errorCode = 0;
                            }
                        }
                        else
                        {
                            errorCode = Marshal.GetLastWin32Error();
                        }
                    }
                }
                else
                {
                    errorCode = Marshal.GetLastWin32Error();
                }

                // Closed on every path once the local open has succeeded.
                simFileTemp.FClose();
            }
            else
            {
                errorCode = Marshal.GetLastWin32Error();
            }

            return errorCode;
        }

        /// <summary>
        /// Reports end of file for a slot. A local file gives 1 or 0 and a remote one gives the
        /// service's result. An empty slot or a failed service call gives -11.
        /// </summary>
        internal int Eof(int fileNumber)
        {
            SimFile simFile = OpsSimGlobal.FileIoOpenFilesTable[fileNumber];
            int EOFValue = -11;
            if (simFile != null)
            {
                if (simFile.LocalFlag)
                {
                    EOFValue = simFile.FEof() ? 1 : 0;
                }
                else
                {
                    CSimFEofReq fileEofReq = new CSimFEofReq();
                    CSimFEofRsp fileEofRsp = new CSimFEofRsp();

                    fileEofReq.mFileId = (uint)fileNumber + 1;

                    bool timedOutOrServiceDidNotRespond;
                    PosCoreResult ipmResult = null;

                    PostingInterface.SendEGatewayRequestToService(OpsSimGlobal.SimFileAccessServiceURL, (int)FUNC_ID.CSIM_FUNC_FEOF,
                                                fileEofReq, fileEofRsp, out ipmResult, out timedOutOrServiceDidNotRespond);

                    if (ipmResult == null || ipmResult.IsFailed)
                    {
                        EOFValue = -11;
                    }
                    else
                    {
                        EOFValue = (int)fileEofRsp.mCommonRsp.mResult;
                    }
                }
            }

            return EOFValue;
        }
    }
}
