/*
 * Runs a TCP client on one background thread that connects, receives and sends UTF-8 text
 * messages, each ending in "\r\n". Messages are compressed and decompressed with ZipUtility when
 * PlatformMetaData.Instance.isZipRecv is set. Connect starts the thread. Work runs ConnectWork,
 * then alternates RecvWork and SendWork until DisConnect clears mRun. An exception closes the
 * client and reconnects, and up to 10 consecutive failed connections are allowed. Send only queues
 * text for the worker thread to write. Received messages go into mRecvQueue, and all delegates are
 * read and invoked on the worker thread each time they are used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public class PVPSocket
{
    public PVPSocket(string url, int port)
    {
        mUrl = url;
        mPort = port;
    }
    private TcpClient mClient;
    private Thread mThread;

    /// <summary>
    /// Result code "0" is passed to every delegate call; receivers compare against it.
    /// </summary>
    public const string sSuccessText = "0";
    public const string sEndText = "\r\n";
    public string mUrl = "127.0.0.1";
    public int mPort = 9901;

    /// <summary>
    /// Milliseconds, applied to the client's and the stream's read and write timeouts.
    /// </summary>
    private int mTimeOut = 5000;
    private const int mReTryMaxCount = 10;
    private int mReTryCount;
    byte[] mBufferToRead = new byte[4096];
    /// <summary>
    /// Holds the unterminated tail of a read until its "\r\n" arrives in a later read.
    /// </summary>
    StringBuilder recvTextBuilder = new StringBuilder();

    public void SetSendDel(SystemDelegate.DoubleStrDelegate sendDel)
    {
        mSendDel = sendDel;
    }
    public void SetRecvDel(Action<string, PacketQueue<string>> recvDel)
    {
        mRecvDel = recvDel;
    }

    private PacketQueue<string> mRecvQueue = new PacketQueue<string>();

    private PacketQueue<string> mSendQueue = new PacketQueue<string>();
    private SystemDelegate.DoubleStrDelegate mSendDel;
    private Action<string, PacketQueue<string>> mRecvDel;

    public void SetConnectDel(SystemDelegate.DoubleStrDelegate connectDel)
    {
        mConnectDel = connectDel;
    }
    public void SetConnectStartDel(SystemDelegate.VoidDelegate connnectStartDel)
    {
        mConnectStartDel = connnectStartDel;
    }

    private SystemDelegate.DoubleStrDelegate mConnectDel;
    private SystemDelegate.VoidDelegate mConnectStartDel;
    private bool mRun;
    public void Connect()
    {
        mThread = new Thread(new ParameterizedThreadStart(Work));
        mRun = true;
        mThread.Start();
    }
    public void DisConnect()
    {
        mRun = false;
    }

    /// <summary>
    /// Dropping the client makes the worker's next GetStream call throw, which sends Work into its
    /// retry path with mClient null.
    /// </summary>
    public void TestReconnect()
    {
        mClient = null;
    }
    public bool IsConnect()
    {
        return CheckConnected();
    }

    /// <summary>
    /// Yields each frame until connected or until the retry limit is reached; it doesn't say which
    /// of the two happened.
    /// </summary>
    public IEnumerator TillConnectFinish()
    {
        while (true)
        {
            if (CheckConnected())
            {
                break;
            }
            if (mReTryCount >= mReTryMaxCount)
            {
                break;
            }
            yield return 1;
        }
    }

    /// <summary>
    /// Returns false without queuing while not connected, so text sent before the connection
    /// completes is not kept.
    /// </summary>
    public bool Send(string msgStr)
    {
        if (CheckConnected())
        {
            mSendQueue.AddPacket(msgStr);
            return true;
        }
        return false;
    }

    private void Work(object action)
    {
        // mReTryCount goes back to 0 on each successful connect, so the limit counts consecutive
        // failures.
        while (mReTryCount < mReTryMaxCount && mRun)
        {
            try
            {
                ConnectWork();

                while (mRun)
                {
                    RecvWork();
                    SendWork();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message + " retry now " + mReTryCount + " \n" + e.StackTrace);
                // A failure with no client, or with a client that isn't connected, counts as one
                // retry.
                if (mClient == null)
                {
                    mReTryCount++;
                    continue;
                }
                if (!mClient.Connected)
                {
                    mReTryCount++;
                    mClient.Close();
                    mClient = null;
                    continue;
                }
                // A connected client that threw is closed and reconnected without adding to the
                // retry count.
                mClient.Close();
                mClient = null;
            }
        }
        // Once the loop ends, a client that is still open is closed here.
        if (CheckConnected())
        {
            mClient.Close();
            mClient = null;
        }
    }

    private void SendWork()
    {
        NetworkStream stream = mClient.GetStream();
        while (!mSendQueue.IsEmpty())
        {
            string sendText = mSendQueue.FirstPacket();
            // The same isZipRecv flag controls compressing outgoing text and decompressing
            // incoming text.
            if (PlatformMetaData.Instance.isZipRecv)
            {
                sendText = ZipUtility.Zip(sendText);
            }
            mSendQueue.RemovePacket();
            byte[] sendByteArray = Encoding.UTF8.GetBytes(sendText + sEndText);
            stream.Write(sendByteArray, 0, sendByteArray.Length);
            if (mSendDel != null)
            {
                // Called once for each message written.
                mSendDel(sSuccessText, "ok");
            }
        }
    }


    private void RecvWork()
    {
        NetworkStream stream = mClient.GetStream();
        stream.ReadTimeout = mTimeOut;
        // Reads only what is already buffered, so the loop doesn't block waiting for data.
        while (stream.DataAvailable)
        {
            int bytes_count = stream.Read(mBufferToRead, 0, mBufferToRead.Length);
            if (bytes_count == 0)
            {
                break;
            }
            string recvText = System.Text.Encoding.UTF8.GetString(mBufferToRead, 0, bytes_count);
            // The cut keeps the '\r' and drops the '\n'. Example: "a\r\nbc" yields the message
            // "a\r", and "bc" stays as the tail.
            while (recvText.Contains(sEndText))
            {
                int endIndex = recvText.IndexOf(sEndText);
                string cutString = recvText.Substring(0, endIndex + 1);
                if (endIndex + 2 < recvText.Length)
                {
                    recvText = recvText.Substring(endIndex + 2);
                }
                else
                {
                    recvText = string.Empty;
                }
                // A non-empty builder means this message began in an earlier read; that earlier
                // part comes first.
                if (recvTextBuilder.Length > 0)
                {
                    Debug.LogWarning("net package split two ");
                }
                recvTextBuilder.Append(cutString);
                DoPostRecv(recvTextBuilder.ToString());
                recvTextBuilder = new StringBuilder();
            }
            if (!string.IsNullOrEmpty(recvText))
            {
                Debug.LogWarning("net package split two " + recvText.Length);
            }
            // The text left without a terminator waits in the builder for the next read.
            recvTextBuilder.Append(recvText);
        }
    }

    private void DoPostRecv(string recvStr)
    {
        string lastStr = recvStr;
        if (PlatformMetaData.Instance.isZipRecv)
        {
            lastStr = ZipUtility.UnZip(lastStr);
        }
        // The whole queue is handed to the delegate; messages stay in it until the receiver
        // removes them.
        mRecvQueue.AddPacket(lastStr);
        if (mRecvDel != null)
        {
            mRecvDel(sSuccessText, mRecvQueue);
        }
    }

    private void ConnectWork()
    {
        if (mConnectStartDel != null)
        {
            mConnectStartDel();
        }
        Debug.LogWarning("start to connect the net " + mUrl + " port is " + mPort);
        mClient = new TcpClient();
        // Clears any partial message left over from the previous connection.
        recvTextBuilder.Length = 0;
        mClient.SendTimeout = mTimeOut;
        mClient.ReceiveTimeout = mTimeOut;
        mClient.NoDelay = false;
        IAsyncResult result = mClient.BeginConnect(mUrl, mPort, null, null);
        var handle = result.AsyncWaitHandle;
        try
        {
            // Waits up to 10 seconds for the connect, separately from mTimeOut; a timeout throws
            // into Work's catch.
            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10), false))
            {
                mClient.Close();
                throw new System.TimeoutException();
            }
            mClient.EndConnect(result);
            NetworkStream stream = mClient.GetStream();
            stream.ReadTimeout = mTimeOut;
            stream.WriteTimeout = mTimeOut;
            // Reset only after a successful connect.
            mReTryCount = 0;
            Debug.LogWarning("success to connect the net ");
            if (mConnectDel != null)
            {
                mConnectDel(sSuccessText, "success");
            }
        }
        finally
        {
            handle.Close();
        }
    }

    /// <summary>
    /// TcpClient.Connected reflects the state as of the last I/O operation; any exception while
    /// reading it counts as not connected.
    /// </summary>
    private bool CheckConnected()
    {
        try
        {
            return mClient != null && mClient.Connected;
        }
        catch
        {
            return false;
        }
    }
}
