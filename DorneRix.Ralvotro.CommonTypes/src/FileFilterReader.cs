/*
 * Presents the text that a Windows content filter (IFilter) extracts from a file as a TextReader.
 * The constructor gets a filter for the file through ContentIFilterLoader and keeps a cancellation
 * token. Read pulls chunks with GetChunk and text with GetText and copies the text into the
 * caller's array. Any surplus is kept in remainingChars for the next call. The current chunk, its
 * validity, the leftover chars and the finished flag all persist across Read calls. Close or
 * finalization releases the COM filter.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DorneRix.Ralvotro.CommonTypes
{
    public class FileFilterReader : TextReader
    {
        private IFilter filter;

        private bool thisIsValidChunk;
        private STAT_CHUNK thisChunk;
        private char[] remainingChars;
        private bool isFinished;
        private CancellationToken cancelToken = CancellationToken.None;

        /// <summary>
        /// Suppressing finalization stops the finalizer from releasing the filter a second time
        /// after Close.
        /// </summary>
        public override void Close()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~FileFilterReader()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Both the Close path and the finalizer path release the COM filter, which is the only
        /// resource the reader holds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.filter != null)
            {
                Marshal.ReleaseComObject(this.filter);
            }
        }

        /// <summary>
        /// Writes up to count chars into array, starting at offset, and returns how many were
        /// written. It returns fewer, possibly 0, once the filter is finished or cancellation is
        /// requested. A cancelled token is checked once per loop pass, so Read returns whatever it
        /// has gathered so far.
        /// </summary>
        public override int Read(char[] array, int offset, int count)
        {
            int noMoreText = 0;  //count the number of FILTER_E_END_OF_CHUNKS and other GetChunk failures
            int charsRead = 0;

            while (!this.isFinished && charsRead < count)
            {
                if (this.cancelToken.IsCancellationRequested)
                {
                    break;
                }

                // Leftover chars from an earlier GetText go out first. For example, with 5 chars
                // left and room for 3, it copies 3 and keeps the last 2 in a new array. With room
                // for 5 or more, the leftover is emptied.
                if (this.remainingChars != null)
                {
                    //read remaining content
                    int toCopy = this.remainingChars.Length < (count - charsRead) ? this.remainingChars.Length : (count - charsRead);
                    Array.Copy(this.remainingChars, 0, array, offset + charsRead, toCopy);
                    charsRead += toCopy;
                    if (toCopy < this.remainingChars.Length)
                    {
                        char[] readRemainingChars = new char[this.remainingChars.Length - toCopy];
                        Array.Copy(this.remainingChars, toCopy, readRemainingChars, 0, readRemainingChars.Length);
                        this.remainingChars = readRemainingChars;
                    }
                    else
                    {
                        this.remainingChars = null;
                    }
                }
                else
                {
                    if (!this.thisIsValidChunk)
                    {
                        IFilterReturnCode rc = this.filter.GetChunk(out this.thisChunk);
                        // A chunk counts only if GetChunk succeeded and the chunk is flagged as
                        // text. Otherwise the next loop pass asks for another chunk.
                        this.thisIsValidChunk = (rc == IFilterReturnCode.S_OK && (this.thisChunk.flags & CHUNKSTATE.CHUNK_TEXT) != 0);
                        if (rc == IFilterReturnCode.FILTER_E_END_OF_CHUNKS)
                        {
                            noMoreText++;
                        }
                        else if (rc != IFilterReturnCode.S_OK && rc != IFilterReturnCode.FILTER_E_EMBEDDING_UNAVAILABLE && rc != IFilterReturnCode.FILTER_E_LINK_UNAVAILABLE)
                        {
                            noMoreText++;
                        }
                        // Reading stops only after the second FILTER_E_END_OF_CHUNKS or other
                        // GetChunk failure counted within this Read call. A single one just leads
                        // to another GetChunk attempt. An embedding or link that has no filter is
                        // skipped uncounted, since the chunks after it still hold text.
                        if (noMoreText > 1)
                        {
                            this.isFinished = true;
                        }
                    }

                    if (this.thisIsValidChunk)
                    {
                        // The buffer holds at least 8192 chars even when less room is left, so one
                        // GetText call can return more than fits. The excess is split off below.
                        uint nCharsBuffer = (uint)(count - charsRead);
                        if (nCharsBuffer < 8192)
                        {
                            nCharsBuffer = 8192;
                        }
                        char[] buffer = new char[nCharsBuffer];
                        IFilterReturnCode rc = this.filter.GetText(ref nCharsBuffer, buffer);

                        if (rc == IFilterReturnCode.S_OK || rc == IFilterReturnCode.FILTER_S_LAST_TEXT)
                        {
                            int toCopy = (int)nCharsBuffer;

                            // For example, with count 100, charsRead 90 and 25 chars returned,
                            // toRemains is 15. The last 15 chars go to remainingChars and the
                            // first 10 go into array, which brings charsRead to exactly 100.
                            if (toCopy + charsRead > count)
                            {
                                //append beyond the boundary, so we need to take overflow characters
                                int toRemains = toCopy + charsRead - count;
                                this.remainingChars = new char[toRemains];
                                Array.Copy(buffer, toCopy - toRemains, this.remainingChars, 0, toRemains);
                                toCopy -= toRemains;
                            }
                            else
                            {
                                this.remainingChars = null;
                            }

                            Array.Copy(buffer, 0, array, offset + charsRead, toCopy);
                            charsRead += toCopy;
                        }

                        // FILTER_S_LAST_TEXT still delivers text but ends the chunk, while
                        // FILTER_E_NO_MORE_TEXT delivers none. Either one, or any other failure,
                        // makes the next pass fetch a new chunk.
                        if (rc == IFilterReturnCode.FILTER_S_LAST_TEXT || rc == IFilterReturnCode.FILTER_E_NO_MORE_TEXT || rc != IFilterReturnCode.S_OK)
                        {
                            this.thisIsValidChunk = false;
                        }
                    }
                }
            }

            return charsRead;
        }

        public FileFilterReader(string fileName, CancellationToken setCancelToken)
        {
            this.filter = ContentIFilterLoader.GetIFilterInstance(fileName);
            this.cancelToken = setCancelToken;

            // Throws when no filter is found for the file, so a constructed reader always has a
            // filter to read from.
            if (this.filter == null)
            {
                throw new Exception("There is no windows Filter for this file.");
            }
        }
    }
}
