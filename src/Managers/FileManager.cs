/*
 * Splits a file into 100-byte ChunkModel blocks for sending, with a leading block that carries the
 * file name. ReadFile rebuilds the Chunks list on each call, and callers then step through it by
 * index with GetChunk and IsLastChunk. Errors are only passed to the optional logger set by
 * SetLogger.
 */
using MotorSimulator.Logs;
using MotorSimulator.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace MotorSimulator.Managers;

class FileManager
{
    #region Fields
    private ILogger? _logger;
    private List<ChunkModel> _chunks = new List<ChunkModel>();
    #endregion

    #region Properties
    public List<ChunkModel> Chunks
    {
        set { _chunks = value; }
        get { return _chunks; }
    }
    #endregion

    #region Constructor
    public FileManager()
    {
    }
    #endregion

    #region Methods
    public void SetLogger(ILogger logger)
    {
        _logger = logger;
    }

    private void Log(string msg)
    {
        if(_logger is null )
            return;

        _logger.Log(msg);
    }

    /// <summary>
    /// Returns the chunk count including the name block, or 0 if the UTF-8 name exceeds 100 bytes
    /// or reading fails. Example: a 250-byte file named a.bin gives a 5-byte name block, then reads
    /// of 100, 100 and 50 bytes when each read fills as far as it can, so the result is 4; an empty
    /// file gives 1.
    /// </summary>
    public int ReadFile(string filePath)
    {
        try
        {
            Chunks.Clear();

            byte[] fileNameBytes = new byte[100];
            int bytesRead;

            string fileName = Path.GetFileName(filePath); // 전체 경로 -> 파일명만 구하기
            byte[] nameBytes = Encoding.UTF8.GetBytes(fileName);
            if (nameBytes.Length > 100)
            {
                //nameBytes 100바이트 초과
                return 0;
            }

            Array.Copy(nameBytes, 0, fileNameBytes, 0, nameBytes.Length);

            var tmpChunk = new ChunkModel();
            Array.Copy(fileNameBytes, tmpChunk.Buffer, nameBytes.Length);
            tmpChunk.ActualSize = nameBytes.Length;
            for (int i = nameBytes.Length; i < 100; i++)
            {
                tmpChunk.Buffer[i] = 0;
            }
            Chunks.Add(tmpChunk);

            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The name buffer is reused for reading; each read becomes its own chunk with
                // ActualSize equal to the bytes read, and bytes past that stay zero.
                while ((bytesRead = fs.Read(fileNameBytes, 0, 100)) > 0)
                {
                    tmpChunk = null;
                    tmpChunk = new ChunkModel();

                    Array.Copy(fileNameBytes, tmpChunk.Buffer, bytesRead);
                    if (bytesRead < 100)
                    {
                        tmpChunk.ActualSize = bytesRead;
                        for (int i = bytesRead; i < 100; i++)
                        {
                            tmpChunk.Buffer[i] = 0;
                        }
                    }
                    else
                    {
                        tmpChunk.ActualSize = 100;
                    }
                    Chunks.Add(tmpChunk);
                }
            }

            return Chunks.Count;
        }
        catch(Exception ex)
        {
            Log(ex.Message);
            return 0;
        }
    }

    public ChunkModel GetChunk(int idx)
    {
        return Chunks[idx];
    }

    /// <summary>
    /// Returns true for the final index and also for any index past the end.
    /// </summary>
    public bool IsLastChunk(int idx)
    {
        if (idx + 1 < Chunks.Count)
            return false;

        return true;
    }
    #endregion
}
