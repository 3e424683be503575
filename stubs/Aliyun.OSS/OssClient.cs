// Stand-in for the Aliyun OSS .NET SDK (not served by the package registry here): only the members
// ShortCam II calls. Objects go by plain HTTP PUT/GET to {endpoint}/{bucket}/{key}; the
// credentials travel as headers. The cloud stand-in (stubs/CloudService) serves that object store.
using System;
using System.IO;
using System.Net;

namespace Aliyun.OSS
{
    public class OssClient
    {
        private readonly string endpoint;
        private readonly string accessKeyId;
        private readonly string accessKeySecret;
        private readonly string securityToken;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
            this.endpoint = endpoint.TrimEnd('/');
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
            this.securityToken = securityToken;
        }

        public void PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            PutObject(new PutObjectRequest(bucketName, key, content, metadata));
        }

        public void PutObject(string bucketName, string key, string fileToUpload, ObjectMetadata metadata)
        {
            using (var fs = File.OpenRead(fileToUpload))
            {
                PutObject(new PutObjectRequest(bucketName, key, fs, metadata));
            }
        }

        /// <summary>
        /// Returns nothing, whereas the Aliyun SDK's PutObject returns a PutObjectResult. The body
        /// runs from the stream's current position to its end and reads Length, so the stream must
        /// support Length.
        /// </summary>
        public void PutObject(PutObjectRequest request)
        {
            HttpWebRequest req = Create(request.BucketName, request.Key, "PUT");
            if (request.Metadata != null && request.Metadata.ContentDisposition != null)
            {
                req.Headers["Content-Disposition"] = request.Metadata.ContentDisposition;
            }
            long total = request.Content.Length - request.Content.Position;
            req.ContentLength = total;
            req.AllowWriteStreamBuffering = false;
            using (Stream body = req.GetRequestStream())
            {
                byte[] buffer = new byte[64 * 1024];
                long done = 0;
                int n;
                while ((n = request.Content.Read(buffer, 0, buffer.Length)) > 0)
                {
                    body.Write(buffer, 0, n);
                    done += n;
                    request.OnProgress(new StreamTransferProgressArgs(done, total));
                }
            }
            using (req.GetResponse())
            {
            }
        }

        public OssObject GetObject(string bucketName, string key)
        {
            return GetObject(new GetObjectRequest(bucketName, key));
        }

        /// <summary>
        /// The SDK's OssObject also carries key, bucket and metadata; here only Content is filled,
        /// and progress is raised as the caller reads that stream rather than during the call.
        /// </summary>
        public OssObject GetObject(GetObjectRequest request)
        {
            var resp = (HttpWebResponse)Create(request.BucketName, request.Key, "GET").GetResponse();
            return new OssObject(new ProgressStream(resp, request.OnProgress));
        }

        /// <summary>
        /// The Aliyun SDK signs each request with the secret into an Authorization header and by
        /// default puts the bucket in the host name. This stub puts the bucket in the path and
        /// sends the key id, secret and token as they are.
        /// </summary>
        private HttpWebRequest Create(string bucketName, string key, string method)
        {
            var req = (HttpWebRequest)WebRequest.Create(endpoint + "/" + bucketName + "/" + key);
            req.Method = method;
            req.Headers["x-oss-access-key-id"] = accessKeyId ?? "";
            req.Headers["x-oss-access-key-secret"] = accessKeySecret ?? "";
            req.Headers["x-oss-security-token"] = securityToken ?? "";
            return req;
        }

        /// <summary>
        /// The object's content as the caller reads it, raising the request's progress per read.
        /// </summary>
        private class ProgressStream : Stream
        {
            private readonly HttpWebResponse response;
            private readonly Stream inner;
            private readonly Action<StreamTransferProgressArgs> progress;
            private long done;

            public ProgressStream(HttpWebResponse response, Action<StreamTransferProgressArgs> progress)
            {
                this.response = response;
                inner = response.GetResponseStream();
                this.progress = progress;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int n = inner.Read(buffer, offset, count);
                if (n > 0)
                {
                    done += n;
                    progress(new StreamTransferProgressArgs(done, response.ContentLength));
                }
                return n;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    response.Dispose();
                }
                base.Dispose(disposing);
            }

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => false;
            public override long Length => response.ContentLength;
            public override long Position { get => done; set => throw new NotSupportedException(); }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        }
    }

    public class OssObject
    {
        internal OssObject(Stream content)
        {
            Content = content;
        }

        public Stream Content { get; }
    }

    public class ObjectMetadata
    {
        public string ContentDisposition { get; set; }
    }

    public class PutObjectRequest
    {
        public PutObjectRequest(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            BucketName = bucketName;
            Key = key;
            Content = content;
            Metadata = metadata;
        }

        internal string BucketName { get; }
        internal string Key { get; }
        internal Stream Content { get; }
        internal ObjectMetadata Metadata { get; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal void OnProgress(StreamTransferProgressArgs e)
        {
            StreamTransferProgress?.Invoke(this, e);
        }
    }

    public class GetObjectRequest
    {
        public GetObjectRequest(string bucketName, string key)
        {
            BucketName = bucketName;
            Key = key;
        }

        internal string BucketName { get; }
        internal string Key { get; }

        public event EventHandler<StreamTransferProgressArgs> StreamTransferProgress;

        internal void OnProgress(StreamTransferProgressArgs e)
        {
            StreamTransferProgress?.Invoke(this, e);
        }
    }

    public class StreamTransferProgressArgs : EventArgs
    {
        public StreamTransferProgressArgs(long transferredBytes, long totalBytes)
        {
            TransferredBytes = transferredBytes;
            TotalBytes = totalBytes;
        }

        public long TransferredBytes { get; }
        public long TotalBytes { get; }

        public int PercentDone
        {
            get { return TotalBytes <= 0 ? 100 : (int)(TransferredBytes * 100 / TotalBytes); }
        }
    }
}
