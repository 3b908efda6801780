/*
 * Uploads a stream to storage targets given as SAS URIs, either as one PUT or as a chain of typed
 * steps. Every request goes through DoWithVerbs, and every response through ProcessResponseAsync,
 * where an optional caller callback decides success and sees a running done count kept under a
 * semaphore. The multipart path runs four stages in order: single-file, parts, string combine,
 * then console combine. It stops after any stage that reports failure. Values read from part
 * responses feed the two combine stages, and UploadTokenInfo adds auth and id headers to the
 * console combine request only.
 */
using Velrirex.Console.ClusterServices.StorageService;
using Velrirex.Robot.ConsoleAPI.V4.Dto;
using Newtonsoft.Json;
using SharedResources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    internal sealed class UploadSasTool
    {
        /// <summary>
        /// Base address against which CombineByConsole item URIs are resolved.
        /// </summary>
        private readonly Uri _consoleApiBaseUri;
        private readonly UploadTokenInfo _uploadTokenInfo;
        /// <summary>
        /// Called with (total items, items done so far, current item, response) and returns whether
        /// the step counts as a success; when null, a 2xx status decides instead.
        /// </summary>
        private readonly Func<int, int, MultiUploadSasUriItem,
            HttpResponseMessage, Task<bool>> _onResponse;
        private readonly int _uploadThreadCount;

        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<UploadSasTool>();

        public UploadSasTool(Uri consoleApiBaseUri, UploadTokenInfo uploadTokenInfo, Func<int, int, MultiUploadSasUriItem,
            HttpResponseMessage, Task<bool>> onResponse, int uploadThreadCount = 3)
        {
            _consoleApiBaseUri = consoleApiBaseUri;
            _onResponse = onResponse;
            _uploadTokenInfo = uploadTokenInfo;
            // Values below 1 are raised to 1, so passing 0 yields 1.
            _uploadThreadCount = Math.Max(uploadThreadCount, 1);
        }
        /// <summary>
        /// Result feeds the success flags in the multipart stages; the single upload path discards
        /// it.
        /// </summary>
        private async Task<bool> ProcessResponseAsync(int totalTask, int doneTask, MultiUploadSasUriItem currentTask, HttpResponseMessage response)
        {
            if (_onResponse != null)
            {
                return await _onResponse(totalTask, doneTask, currentTask, response);
            }
            else
            {
                return response.IsSuccessStatusCode;
            }
        }
        public async Task UploadStreamAsync(UploadSasUri sasUri, Stream stream, bool uploadToSasUrl = true, CancellationToken token = default)
        {
            var response = await UploadStreamOfSingleAsync(sasUri, stream, uploadToSasUrl, token);
            // Reports a single-step upload as 1 of 1 with no item, since a plain SAS upload has no
            // MultiUploadSasUriItem.
            await ProcessResponseAsync(1, 1, default, response);
        }
        private async Task<HttpResponseMessage> UploadStreamOfSingleAsync(UploadSasUri sasUri, Stream stream, bool uploadToSasUrl = true, CancellationToken token = default)
        {
            // A zero-length stream is rejected the same way as a null one, with
            // ArgumentNullException.
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            // Rewinds so the whole stream is sent even if the caller already read from it.
            stream.Seek(0, SeekOrigin.Begin);

            HttpResponseMessage response;
            Uri uri = null;
            try
            {
                uri = new Uri(sasUri.Uri);
            }
            catch (Exception) { }
            if (uri != null && uri.IsFile)
            {
                var path = Path.GetFullPath(uri.LocalPath);
                if (!Directory.Exists(Path.GetDirectoryName(path)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                }
                using (var file = File.Open(path, FileMode.OpenOrCreate))
                {
                    // OpenOrCreate keeps old bytes, so truncating first stops a shorter upload
                    // from leaving a tail of the previous file.
                    file.SetLength(0);
                    await stream.CopyToAsync(file);
                    file.Close();
                    // The caller's stream is closed here as well as the file.
                    stream.Close();
                    // A synthetic 201 Created lets callbacks and IsSuccessStatusCode treat a local
                    // write like a successful PUT.
                    return new HttpResponseMessage(HttpStatusCode.Created);
                }
            }
            else
            {
                var streamContent = new StreamContent(stream);
                response = await DoWithVerbs("PUT", sasUri.Uri, streamContent, sasUri.Headers, uploadToSasUrl, token);
            }
            return response;
        }
        private async Task<HttpResponseMessage> DoWithVerbs(
            string verb, string uri, HttpContent content, Dictionary<string, string> headers, bool uploadToSasUrl, CancellationToken token)
        {
            // A new client per call, so default headers set below affect only this request; the
            // 10-minute timeout covers large part bodies.
            var http = new HttpClient();
            http.Timeout = TimeSpan.FromMinutes(10);
            // Turns the flat name/value map into name to value sequence; dictionary keys are
            // unique, so each group holds one value. Null headers give null here.
            var setHeader = headers?.GroupBy((en) => { return en.Key; })
                                    .Select((group) => { return (key: group.Key, values: group.ToList().Select((en) => { return en.Value; })); })
                                    .ToDictionary((k) => { return k.key; }, (v) => { return v.values; });
            if (content != null)
            {
                // Item2 holds the headers the content-level call reported as unhandled; only those
                // go on to be applied as default request headers.
                setHeader = content.SetHeaders(setHeader).Item2;
            }
            // Item3 records each header's previous default values (null when absent), used
            // afterwards to restore the client.
            var backupOrSetDefaultHeaders = http.SetDefaultHeaders(setHeader).Item3;
            // An unrecognised verb returns this synthetic 400 without sending anything.
            HttpResponseMessage response = new HttpResponseMessage(HttpStatusCode.BadRequest);
            // Comparison is case-insensitive through ToUpper, so "put" and "Put" both send a PUT.
            if (verb.ToUpper().Equals("PUT"))
            {
                response = await http.PutAsync(uri, content, token);
            }
            else if (verb.ToUpper().Equals("POST"))
            {
                response = await http.PostAsync(uri, content, token);
            }
            else if (verb.ToUpper().Equals("GET"))
            {
                response = await http.GetAsync(uri, token);
            }
            else if (verb.ToUpper().Equals("DELETE"))
            {
                response = await http.DeleteAsync(uri, token);
            }
            //清理多余的头，这个http实例只被使用一次。保留以下这行代码。
            http.SetDefaultHeaders(backupOrSetDefaultHeaders);

            return response;
        }
        /// <summary>
        /// The counter lives in a one-element array because async lambdas cannot take ref
        /// parameters; the semaphore serialises the increment, so concurrent callers each get a
        /// distinct count (done[0] 2 becomes 3 and 3 is returned).
        /// </summary>
        private async Task<int> AddDoneCountAsync(SemaphoreSlim countLock, int[] done)
        {
            await countLock.WaitAsync();
            try
            {
                done[0]++;
                return done[0];
            }
            finally
            {
                countLock.Release();
            }
        }
        /// <summary>
        /// Stages run in a fixed order because later ones depend on earlier ones: part responses
        /// supply the values that CombineByString and CombineByConsole substitute. Each stage ends
        /// with a check of success, and on failure the method returns without throwing.
        /// </summary>
        public async Task UploadStreamByMultiPartAsync(MultiUploadSasUri multiUri, Stream stream, UploadProgressData progress, CancellationToken token)
        {
            if (stream == null || stream.Length == 0)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            bool success = true;
            var countLock = new SemaphoreSlim(1, 1);
            // Total covers every item of every type, so done counts across all stages reach this
            // number.
            int total = multiUri.Uris.Count;
            int[] done = new int[1] { 0, };

            // SelectAsync starts every selector before awaiting, so all single-file uploads run
            // concurrently against the same stream.
            await multiUri.Uris.Where((en) => { return en.Type == MultiUploadSasUriItemType.Singlefile; })
                .SelectAsync(async (en) =>
                {
                    _logger.Info($"singlefile uploading");
                    var response = await UploadStreamOfSingleAsync(new UploadSasUri()
                    {
                        Headers = en.Headers,
                        Uri = en.Uri,
                    }, stream, true, token);
                    // Non-short-circuit & means the callback still runs for every response after
                    // an earlier failure.
                    success = success & await ProcessResponseAsync(total, await AddDoneCountAsync(countLock, done), en, response);
                    return en;
                });
            if (!success)
            {
                return;
            }
            // Serialises the seek, read and send for each part, since the stream position and the
            // buffer are shared.
            var streamLock = new SemaphoreSlim(1, 1);
            var responseDatas = new List<MultiUploadPartResponseData>();
            if (multiUri.Uris.Any((en) => { return en.Type == MultiUploadSasUriItemType.Multipart; }))
            {
                _logger.Info($"multipart uploading");
                // The buffer is sized for the largest part and reused: parts of 5 MB, 5 MB and 2
                // MB give one 5 MB buffer. The Any check above keeps Max from running on an empty
                // sequence.
                long maxLength = multiUri.Uris.Where((en) => { return en.Type == MultiUploadSasUriItemType.Multipart; }).Max(p => p.PartContent.Length);
                byte[] buffer = new byte[maxLength];

                var multiPartProgress = progress?.MultiPartProgress;
                foreach (var en in multiUri.Uris.Where((en) => { return en.Type == MultiUploadSasUriItemType.Multipart; }))
                {
                    var pc = en.PartContent;
                    // A stored progress entry matches only when start position, part number and
                    // length are all equal.
                    var thisPartProgress = multiPartProgress?.FirstOrDefault((p) => { return p.StartPos == pc.StartPos && p.PartNumber == pc.PartNumber && p.Length == pc.Length; });
                    // Parts already marked finished are not re-sent. Their response data are
                    // rebuilt from the saved header values, and a name that was not saved becomes
                    // an empty string.
                    if (thisPartProgress != null && thisPartProgress.IsFinished)
                    {
                        if (en.PartResponseDatas != null)
                        {
                            foreach (var param in en.PartResponseDatas)
                            {
                                switch (param.FromType)
                                {
                                    case MultiUploadPartResponseDataType.Header:
                                        param.Value = thisPartProgress.HeaderValues.ContainsKey(param.FromValue) ? thisPartProgress.HeaderValues[param.FromValue] : "";
                                        break;
                                    case MultiUploadPartResponseDataType.Content:
                                        param.Value = thisPartProgress.ContentHeaderValues.ContainsKey(param.FromValue) ? thisPartProgress.ContentHeaderValues[param.FromValue] : "";
                                        break;
                                }
                                responseDatas.Add(param);
                            }
                        }
                    }
                    else
                    {
                        //分片上传时会出现“要发送的请求流的指定 Content-Length 大于实际的流长度”的情况
                        //因为代码是异步的，所以stream每次读取需要单独线程执行。
                        //同时不可避免用不可超越buffer长度的二进制流给buffer及ByteArrayContent重新赋值。
                        await streamLock.WaitAsync();

                        //使用Seek方法，给buffer重新赋值。
                        stream.Seek(pc.StartPos - 1, SeekOrigin.Begin);
                        // The seek above treats StartPos as one-based: a part with StartPos 1 and
                        // Length 4 covers stream bytes 0 to 3, written to the front of the buffer.
                        await stream.ReadAsync(buffer, 0, (int)pc.Length);
                        // ByteArrayContent refers to the shared buffer rather than copying it, so
                        // the request must finish before the next part overwrites the buffer.
                        var partContent = new ByteArrayContent(buffer, 0, (int)pc.Length);
                        HttpResponseMessage response;
                        try
                        {
                            // Sending inside the lock keeps the buffer unchanged until the
                            // response has been processed.
                            response = await DoWithVerbs(en.Verb, en.Uri, partContent, en.Headers, true, token);
                            success = success & await ProcessResponseAsync(total, await AddDoneCountAsync(countLock, done), en, response);
                        }
                        finally
                        {
                            streamLock.Release();
                        }
                        // Response data and the finished mark are recorded only on success, so a
                        // later run with the same progress object re-sends failed parts.
                        if (success)
                        {
                            if (en.PartResponseDatas != null)
                            {
                                foreach (var param in en.PartResponseDatas)
                                {
                                    switch (param.FromType)
                                    {
                                        case MultiUploadPartResponseDataType.Header:
                                            // Takes the first value of the named response header,
                                            // or an empty string when it is absent.
                                            param.Value = response.Headers.TryGetValues(param.FromValue, out var hs1) ? hs1.FirstOrDefault() : "";
                                            if (thisPartProgress != null)
                                            {
                                                // Saved in the progress entry so a resumed upload
                                                // can rebuild this value without re-sending the
                                                // part.
                                                thisPartProgress.HeaderValues[param.FromValue] = param.Value;
                                            }
                                            break;
                                        case MultiUploadPartResponseDataType.Content:
                                            param.Value = response.Content.Headers.TryGetValues(param.FromValue, out var hs2) ? hs2.FirstOrDefault() : "";
                                            if (thisPartProgress != null)
                                            {
                                                thisPartProgress.ContentHeaderValues[param.FromValue] = param.Value;
                                            }
                                            break;
                                    }
                                    responseDatas.Add(param);
                                }
                            }
                            if (thisPartProgress != null)
                            {
                                thisPartProgress.IsFinished = true;
                            }
                        }
                    }
                }
            }
            if (!success)
            {
                return;
            }

            // Each item's text is built by plain string replacement: with data named "{etag1}"
            // whose value is "abc", "<p>{etag1}</p>" becomes "<p>abc</p>". Replacements apply in
            // the order parts were processed, and a null value becomes empty.
            await multiUri.Uris.Where((en) => { return en.Type == MultiUploadSasUriItemType.CombineByString; })
                .SelectAsync(async (en) =>
                {
                    var content = en.CombineContent;
                    if (!string.IsNullOrWhiteSpace(content))
                    {
                        if (responseDatas.Count > 0)
                        {
                            foreach (var data in responseDatas)
                            {
                                content = content.Replace(data.Name, data.Value ?? "");
                            }
                        }
                    }
                    HttpContent httpContent = new StringContent(content);
                    var response = await DoWithVerbs(en.Verb, en.Uri, httpContent, en.Headers, true, token);
                    success = success & await ProcessResponseAsync(total, await AddDoneCountAsync(countLock, done), en, response);
                    return en;
                });
            if (!success)
            {
                return;
            }

            await multiUri.Uris.Where((en) => { return en.Type == MultiUploadSasUriItemType.CombineByConsole; })
                .SelectAsync(async (en) =>
                {
                    // When the item already carries a dictionary, response data are added into
                    // that same object. Dictionary.Add throws if a data name is already present.
                    var items = en.CombineByConsoleContent ?? new Dictionary<string, string>();
                    foreach (var data in responseDatas)
                    {
                        items.Add(data.Name, data.Value);
                    }
                    // Serialised with null and default values omitted.
                    var json = Extension.SerializeObjectByIgnore(items);
                    HttpContent httpContent = new StringContent(json);

                    // This is the item's own header dictionary, so the Authorization, CompanyId
                    // and DepartmentId changes below persist on the item and are the ones sent.
                    var headers = en.Headers;
                    if (_uploadTokenInfo != null)
                    {
                        if (_uploadTokenInfo.GetToken != null)
                        {
                            var accessToken = await _uploadTokenInfo.GetToken();
                            if (!string.IsNullOrWhiteSpace(accessToken))
                            {
                                // Existing entries are removed first, since Dictionary.Add throws
                                // on a duplicate key.
                                if (headers.ContainsKey("Authorization"))
                                {
                                    headers.Remove("Authorization");
                                }
                                headers.Add("Authorization", $"Bearer {accessToken}");
                            }
                            else
                            {
                                // A missing token, company id or department id is only logged; the
                                // request is still sent without that header.
                                _logger.Error("empty token acquired");
                            }
                        }
                        else
                        {
                            _logger.Error("GetToken is null");
                        }
                        if (_uploadTokenInfo.CompanyId.HasValue)
                        {
                            if (headers.ContainsKey("CompanyId"))
                            {
                                headers.Remove("CompanyId");
                            }
                            headers.Add("CompanyId", _uploadTokenInfo.CompanyId.Value.ToString());
                        }
                        else
                        {
                            _logger.Error("CompanyId is null");
                        }
                        if (_uploadTokenInfo.DepartmentId.HasValue)
                        {
                            if (headers.ContainsKey("DepartmentId"))
                            {
                                headers.Remove("DepartmentId");
                            }
                            headers.Add("DepartmentId", _uploadTokenInfo.DepartmentId.Value.ToString());
                        }
                        else
                        {
                            _logger.Error("DepartmentId is null");
                        }
                    }
                    else
                    {
                        _logger.Error("upload token is null");
                    }
                    var response = await DoWithVerbs(en.Verb, new Uri(_consoleApiBaseUri, en.Uri).ToString(), httpContent, en.Headers, false, token);
                    success = success & await ProcessResponseAsync(total, await AddDoneCountAsync(countLock, done), en, response);

                    return en;
                });
        }
    }

    /// <summary>
    /// Carries the bearer-token source and ids that the console combine stage writes into its
    /// request headers.
    /// </summary>
    internal class UploadTokenInfo
    {
        public Guid? CompanyId { get; set; }
        public Guid? DepartmentId { get; set; }
        public Func<Task<string>> GetToken { get; set; }
    }
}
