using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;

namespace Nornenia.Archive
{
    /// <summary>
    /// PA Archive API Extensions
    /// </summary>
    public static class Extensions
    {
        #region Constants

        /// <summary>
        /// String used before encoded HTML responses.
        /// </summary>
        public static string HtmlPrefix = "<html><body><pre>";


        /// <summary>
        /// String used at the opening of wrapped HTML responses.
        /// </summary>
        public static string HtmlWrapPrefix = "<!DOCTYPE html>\r\n<html>\r\n<meta name=\"paArchive\">\r\n<body>\r\n<style type=\"text/css\">\r\nbody {\r\n    color: #000000;\r\n    font-family: \"Courier New\", monospace;\r\n    font-size: small;\r\n}\r\n</style>";


        /// <summary>
        /// String used at the close of wrapped HTML responses. Note, this also is used
        /// in a "TransmitStream..." method below, any modifications to this string must be
        /// accounted for.
        /// </summary>
        public static string HtmlWrapSuffix = "\r\n</body>\r\n</html>";


        #endregion
        #region Extension methods


        /// <summary>
        /// Transmit the specified stream to the client.  The stream is validated prior to each transmission
        /// block, by using the MD5 hash contained within the md5Val parameter to validate the stream contents.
        /// </summary>
        /// <param name="response">The response to add output to.</param>
        /// <param name="source">The source stream.</param>
        /// <param name="intBlockSize">Block size used when transmitting data.</param>
        /// <param name="md5Val">a precomputed MD5 value to test against as the stream is transmitted.</param>
        /// <param name="size">The length of the stream to be transmitted.</param>
        /// <param name="convertToUtf8Encoding">convert the encoding to UTF-8 and respond with an HTML wrapped ASCII representation</param>
        public static void TransmitStreamWithCheck(this HttpResponse response, Stream source, int intBlockSize, Md5Value md5Val, long size, bool convertToUtf8Encoding)
        {
            // A null fallback leaves the choice to GetFileEncoding, which then uses
            // Encoding.Default.
            TransmitStreamWithCheck(response, source, intBlockSize, md5Val, size, convertToUtf8Encoding, null);
        }

        /// <summary>
        /// Transmit the specified stream to the client.  The stream is validated prior to each transmission
        /// block, by using the MD5 hash contained within the md5Val parameter to validate the stream contents.
        /// </summary>
        /// <param name="response">The response to add output to.</param>
        /// <param name="source">The source stream.</param>
        /// <param name="intBlockSize">Block size used when transmitting data.</param>
        /// <param name="md5Val">a precomputed MD5 value to test against as the stream is transmitted.</param>
        /// <param name="size">The length of the stream to be transmitted.</param>
        public static void TransmitStreamWithCheck(this HttpResponse response, Stream source, int intBlockSize, Md5Value md5Val, long size)
        {
            // Without conversion the stream is sent as raw bytes, so no encoding is detected.
            TransmitStreamWithCheck(response, source, intBlockSize, md5Val, size, false);
        }

        /// <summary>
        /// Transmit the specified stream to the client.  The stream is validated prior to each transmission
        /// block, by using the MD5 hash contained within the md5Val parameter to validate the stream contents.
        /// </summary>
        /// <param name="response">The response to add output to.</param>
        /// <param name="source">The source stream.</param>
        /// <param name="intBlockSize">Block size used when transmitting data.</param>
        /// <param name="md5Val">a precomputed MD5 value to test against as the stream is transmitted.</param>
        /// <param name="size">The length of the stream to be transmitted.</param>
        /// <param name="convertToUtf8Encoding">convert the encoding to UTF-8 and respond with an HTML wrapped ASCII representation</param>
        /// <param name="fallbackEncoding">if convertToUtf8Encoding is true, the fallbackEncoding to use if the BOM detection fails; defaults to Encoding.Default</param>
        public static void TransmitStreamWithCheck(this HttpResponse response, Stream source, int intBlockSize, Md5Value md5Val, long size, bool convertToUtf8Encoding, Encoding fallbackEncoding)
        {
            try
            {
                // GetFileEncoding reads ahead and then sets Position to 0, so the source must be
                // seekable. Detection runs before hashing so that the hash still covers every byte
                // from the start.
                Encoding fileEncoding = convertToUtf8Encoding ? GetFileEncoding(source, fallbackEncoding) : null;
                Decoder decoder = convertToUtf8Encoding ? fileEncoding.GetDecoder() : null;
                bool atStart = true;

                Int32 iCnt = 0;

                // A block size of zero or less falls back to 32768 bytes.
                if (intBlockSize <= 0)
                    intBlockSize = 32768;

                if (convertToUtf8Encoding)
                {
                    // The prefix is written before any data, so it is sent even if a later block
                    // fails.
                    response.Output.Write(HtmlPrefix);
                }
                
                // The hash is built one block at a time, so the whole file never has to be held in
                // memory.
                var hashProvider = System.Security.Cryptography.MD5.Create();
                
                byte[] abytData = new Byte[intBlockSize];
                do
                {
                    if (response.IsClientConnected)
                    {
                        // Read may return fewer bytes than the buffer holds; a count of 0 marks
                        // the end of the stream.
                        iCnt = source.Read(abytData, 0, abytData.Length);
                        
                        // size counts down the bytes still expected. The hash is compared at the
                        // end of the stream, or as soon as more bytes arrive than expected.
                        size -= iCnt;
                        hashProvider.TransformBlock(abytData, 0, iCnt, abytData, 0);
                        if (iCnt == 0 || size < 0)
                        {
                            // A zero-length final transform completes the digest; Hash can only be
                            // read after this call.
                            hashProvider.TransformFinalBlock(abytData, 0, 0);

                            Md5Value testValue = (Md5Value)hashProvider.Hash;

                            // Earlier blocks have already been flushed to the client. Throwing
                            // here sends control to the error handler.
                            if (size != 0 || testValue != md5Val)
                                throw new NorneniaDataCorruptionException(null, md5Val.AsString, testValue.AsString);
                        }
                                                
                        if (iCnt > 0)
                        {
                            if (convertToUtf8Encoding == true)
                            {
                                // One decoder, using the encoding found from the byte order mark or
                                // the fallback, carries partial characters between blocks; a
                                // leading byte order mark is dropped.
                                char[] characters = new char[decoder.GetCharCount(abytData, 0, iCnt, size == 0)];
                                int charCount = decoder.GetChars(abytData, 0, iCnt, characters, 0, size == 0);
                                int charStart = (atStart && charCount > 0 && characters[0] == '\uFEFF') ? 1 : 0;
                                if (charCount > 0)
                                    atStart = false;
                                var utf8 = new UTF8Encoding();
                                var utf8Bytes = utf8.GetBytes(characters, charStart, charCount - charStart);
                                string encodedString = utf8.GetString(utf8Bytes);

                                // The content is HTML-encoded so that text in the file is shown as
                                // characters and never read as markup.
                                encodedString = HttpUtility.HtmlEncode(encodedString);

                                response.Output.Write(encodedString);
                            }
                            else
                            {
                                // No reason to force an extra memory copy by putting this through the Write overload,
                                // because the conversion path is overkill when not covering the encoding.
                                response.OutputStream.Write(abytData, 0, iCnt);
                            }

                            // Flushing after each block sends data as it is read instead of
                            // buffering the whole file.
                            response.Flush();
                        }
                    }
                    else
                    {
                        // After a disconnect the method returns early, so the hash is never
                        // compared and no closing markup is written.
                        return;
                    }
                } while (iCnt > 0);

                if (convertToUtf8Encoding == true)
                {
                    response.Output.Write(HtmlWrapSuffix);
                }
            }
            catch (ThreadAbortException)
            {
                // Don't do anything with this...  Just eat it. Invalid Response Stream...
                // Response.End() calls the ThreadAbort.
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                // Response.End aborts the request thread, so nothing after it runs. That abort
                // propagates to the caller, because this handler is not covered by the
                // ThreadAbortException catch.
                try
                {
                    response.StatusCode = 500;
                }
                catch (HttpException)
                {
                    // Headers were already sent; the status can no longer change.
                }
                response.Write("<html><body><p>Error Transmitting stream!</p></body></html>");
                response.End();
            }
        }

        /// <summary>
        /// Transmit the specified stream to the client.
        /// </summary>
        /// <param name="response">The response to add output to.</param>
        /// <param name="intBlockSize">Block size used when transmitting data.</param>
        /// <param name="source">The stream to transmit.</param>
        public static void TransmitStream(this HttpResponse response, Stream source, int intBlockSize)
        {
            try
            {
                // A block size of zero or less falls back to 32768 bytes.
                if (intBlockSize <= 0)
                    intBlockSize = 32768;

                Byte[] abytData = new Byte[intBlockSize];
                Int32 iCnt = 0;
                do
                {
                    if (response.IsClientConnected)
                    {
                        iCnt = source.Read(abytData, 0, abytData.Length);
                        // On the last pass iCnt is 0, so this write and flush send nothing.
                        response.OutputStream.Write(abytData, 0, iCnt);
                        response.Flush();
                    }
                    else
                    {
                        // After a disconnect the method returns without reading the rest of the
                        // source.
                        return;
                    }
                } while (iCnt > 0);
            }
            catch (ThreadAbortException)
            {
                // Don't do anything with this...  Just eat it. Invalid Response Stream...
                // Response.End() calls the ThreadAbort.
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                // Response.End aborts the request thread, so nothing after it runs.
                try
                {
                    response.StatusCode = 500;
                }
                catch (HttpException)
                {
                    // Headers were already sent; the status can no longer change.
                }
                response.Write("<html><body><p>Error Transmitting stream!</p></body></html>");
                response.End();
            }
        }


        /// <summary>
        /// Transmits the stream as HTML.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="source">The input stream to encode.</param>
        /// <param name="intBlockSize">Block size used to chunk output.</param>
        public static void TransmitStreamHtml(this HttpResponse response, Stream source, int intBlockSize)
        {
            TransmitStreamHtml(response, source, intBlockSize, null);
        }

        /// <summary>
        /// Transmits the stream as HTML.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="source">The input stream to encode.</param>
        /// <param name="intBlockSize">Size of the int block.</param>
        /// <param name="fallbackEncoding">if the BOM detection fails, the fallbackEncoding to use; defaults to Encoding.Default</param>
        public static void TransmitStreamHtml(this HttpResponse response, Stream source, int intBlockSize, Encoding fallbackEncoding)
        {
            try
            {
                // The stream is rewound to position 0 here, so reading starts at the first byte.
                Encoding fileEncoding = GetFileEncoding(source, fallbackEncoding);
                // This StreamReader constructor also detects byte order marks, so a leading mark
                // is consumed and not emitted as a character.
                StreamReader r = new StreamReader(source, fileEncoding);

                // Here the block size counts characters, not bytes.
                if (intBlockSize <= 0)
                    intBlockSize = 32768;

                char[] abytData = null;
                Int32 iCnt = 0;

                // The opening wrapper must pair with HtmlWrapSuffix, which is written after the
                // last block.
                response.Output.Write(HtmlWrapPrefix);

                do
                {
                    if (response.IsClientConnected)
                    {
                        abytData = new Char[intBlockSize];
                        iCnt = r.Read(abytData, 0, abytData.Length);

                        if (iCnt > 0)
                        {
                        // StreamReader keeps partial multi-byte sequences between reads, so no
                        // character is split across blocks.
                        string encoded = HttpUtility.HtmlEncode(new string(abytData, 0, iCnt));
                        response.Output.Write(encoded);
                        response.Flush();
                    }
                    }
                    else
                    {
                        // After a disconnect the method returns early and the closing wrapper is
                        // never written.
                        return;
                    }
                } while (iCnt > 0);

                response.Output.Write(HtmlWrapSuffix);
            }
            catch (ThreadAbortException)
            {
                // Don't do anything with this...  Just eat it. Invalid Response Stream...
                // Response.End() calls the ThreadAbort.
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
                try
                {
                    response.StatusCode = 500;
                }
                catch (HttpException)
                {
                    // Headers were already sent; the status can no longer change.
                }
                // Response.End aborts the request thread, so nothing after it runs.
                response.Write("<html><body><p>Error Transmitting stream!</p></body></html>");
                response.End();
            }
        }


        /// <summary>
        /// Detects the encoding from the leading bytes and returns the stream to position 0 (not to
        /// its former position). The stream must be readable and seekable.
        /// </summary>
        public static Encoding GetFileEncoding(Stream source, Encoding defaultEncoding)
        {
            // Use our default encoding type if encoding type is not detected
            Encoding encoding = defaultEncoding ?? Encoding.Default;
            
            // Read the BOM, then rewind the stream.
            var bom = new byte[5];
            // Read may fill fewer than five bytes. Unfilled slots stay 0 and still take part in
            // the comparisons below.
            source.Read(bom, 0, 5);
            source.Position = 0;


            if (bom[0] == 0xff && bom[1] == 0xfe && bom[2] == 0 && bom[3] == 0) // UTF-32LE (must appear before UTF-16LE)
                encoding = Encoding.UTF32;
            else if (bom[0] == 0xef && bom[1] == 0xbb && bom[2] == 0xbf) // UTF-8
                encoding = Encoding.UTF8;
            else if (bom[0] == 0xff && bom[1] == 0xfe) // UTF-16LE
                encoding = Encoding.Unicode;
            else if (bom[0] == 0xfe && bom[1] == 0xff) // UTF-16BE
                encoding = Encoding.BigEndianUnicode;
            else if (bom[0] == 0x2b && bom[1] == 0x2f && bom[2] == 0x76) // UTF-7
                encoding = Encoding.UTF7;

            // The returned encoding does not say how long the byte order mark was, so the caller
            // must skip it or consume it.
            return encoding;
        }


        /// <summary>
        /// Gets a value indicating whether the file is checked out by the current user.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if the file is checked out by the current user; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsSelfCheckOut(this CheckOutStatus status)
        {
            // A checkout from a different machine still counts as the caller's own.
            return (status == CheckOutStatus.CheckedOut || status == CheckOutStatus.CheckedOutDiffMachine);
        }

        #endregion

    }
}
