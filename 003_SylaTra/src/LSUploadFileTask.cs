/*
 * Uploads one local file to a server in the background and exposes its status, message, progress,
 * byte counts and speed as change-notifying properties for a bound UI. The constructor builds the
 * parameter set that both upload paths send as HTTP headers, and leaves the task waiting.
 * StartUploadAsync posts the file through WebClient, while StartUploadAsync2 writes a hand-built
 * multipart body from a BackgroundWorker. Each path sends progress and completion through its own
 * pair of handlers, and both pairs write the same properties. StopUpload requests cancellation of
 * whichever of the two is active, and a cancelled task returns to Waiting so it can be started
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// 异步上传文件.
    /// 此类主要用于异步上传文件,上传时可以监控上传的进度和状态
    /// </summary>
    public class LSUploadFileTask : INotifyPropertyChanged
    {
        #region 属性更改事件
        /// <summary>
        /// Raised by the property setters below only when a value actually changes, so repeating an
        /// identical assignment does not refresh bindings.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // 通知属性更改
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region 上传状态
        /// <summary>
        /// 本任务上传状态
        /// </summary>
        public enum TaskStatus
        {
            Waiting = 1,   //等待
            Uploading = 2, //正在上传
            Failed = 3,    //失败
            Succeed = 4    //成功
        }

        private TaskStatus status;  //当前状态

        /// <summary>
        /// 获得上传状态
        /// </summary>
        public TaskStatus Status
        {
            get { return status; }
            set
            {
                if (status == value) return;
                status = value;
                NotifyPropertyChanged("Status");
            }
        }  
        #endregion

        #region 文件属性
        string file_path;  //文件路径

        /// <summary>
        /// 获得文件名(包含扩展名)
        /// </summary>
        public string Name
        {
            // Takes the text after the last backslash, so "C:\docs\a.txt" gives "a.txt"; a path
            // with no backslash gives LastIndexOf -1, start index 0, and the whole path.
            get { return file_path.Substring(file_path.LastIndexOf("\\") + 1); }
        }
        #endregion

        #region 上传文件信息
        string upload_url;
        /// <summary>
        /// Sent by both upload methods as HTTP request headers, not as form fields, and filled once
        /// in the constructor.
        /// </summary>
        Dictionary<string, string> upload_params;
        #endregion

        #region 进度属性相关(Progress,Speed,DoneSize,Message)
        private string message;  //上传信息

        /// <summary>
        /// 获得上传信息
        /// </summary>
        public string Message
        {
            get { return message; }
            set
            {
                if (message == value) return;
                message = value;
                NotifyPropertyChanged("Message");
            }
        }

        /// <summary>
        /// A fraction from 0 to 1, not a percentage: both progress handlers multiply the reported
        /// percent by 0.01, and success sets it to 1.
        /// </summary>
        private double progress; //具体进度
        /// <summary>
        /// 获得上传进度
        /// </summary>
        public double Progress
        {
            get { return progress; }
            private set
            {
                if (progress == value) return;
                progress = value;
                NotifyPropertyChanged("Progress");
            }
        }

        private long done_size; //已上传字节数

        /// <summary>
        /// 获得已经上传的字节数
        /// </summary>
        public long DoneSize
        {
            get { return done_size; }
            set
            {
                if (done_size == value) return;
                done_size = value;
                NotifyPropertyChanged("DoneSize");
            }
        }

        /// <summary>
        /// Computed per reporting interval by the progress handlers and set back to 0 when a task
        /// finishes, fails or is cancelled.
        /// </summary>
        private long speed;  //实时速度,B/s

        /// <summary>
        /// 获得上传速度
        /// </summary>
        public long Speed
        {
            get { return speed; }
            private set
            {
                if (speed == value) return;
                speed = value;
                NotifyPropertyChanged("Speed");
            }
        }

        /// <summary>
        /// Read from the file when an upload starts. If the read fails, it keeps its previous
        /// value, which is 0 from the constructor, and DoneSize derived from it in the worker path
        /// then stays 0 as well.
        /// </summary>
        private long total_size; //总字节数

        /// <summary>
        /// 获得上传文件的文件大小
        /// </summary>
        public long TotalSize
        {
            get { return total_size; }
            private set
            {
                if (total_size == value) return;
                total_size = value;
                NotifyPropertyChanged("TotalSize");
            }
        }
        #endregion

        #region 扩展属性
        /// <summary>
        /// 获得文件的图标
        /// </summary>
        public ImageSource Icon { get; private set; }
        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="user_id">用户ID</param>
        /// <param name="tree_id">树ID</param>
        /// <param name="parameters">上传参数</param>
        public LSUploadFileTask(string path, string user_id, string tree_id, Dictionary<string, string> parameters)
        {
            file_path = path;

            // The three fixed entries go in first so that caller parameters with the same key
            // replace them. For example, a parameters entry of UID=7 overrides user_id.
            upload_params = new Dictionary<string, string>();
            upload_params.Add("UploadType", "UploadFiles");
            upload_params.Add("MyTreeID", tree_id);
            upload_params.Add("UID", user_id);
            // A null parameters dictionary leaves only the three fixed entries.
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> param in parameters)
                {
                    if (upload_params.ContainsKey(param.Key))
                    {
                        upload_params[param.Key] = param.Value;
                    }
                    else
                    {
                        upload_params.Add(param.Key, param.Value);
                    }
                }
            }

            //等待状态,用于显示在界面上的队列里等待上传
            Status = TaskStatus.Waiting;
            // Everything starts at zero so that a queued task shows no progress until one of the
            // start methods runs.
            Progress = 0;
            Message = "等待";
            TotalSize = 0;
            DoneSize = 0;
            Speed = 0;
        }
        #endregion

        #region 私有变量
        private WebClient myWebClient;
        /// <summary>
        /// The time of the last progress event that UploadProgressChanged applied. It is used both
        /// to throttle updates and as the interval for the speed.
        /// </summary>
        DateTime last_progress_time;

        //这个变量用于实时计算速度
        BackgroundWorker worker;
        /// <summary>
        /// The time of the previous worker progress report, which UploadWorkProgressChanged uses as
        /// the start of each speed interval.
        /// </summary>
        DateTime last_report_time;
        #endregion

        #region 暂停与停止方法
        /// <summary>
        /// 停止上传
        /// </summary>
        public void StopUpload()
        {
            // This only requests cancellation; the matching completed handler sets the final state
            // later. Each field is null when its path is not running, because both completed
            // handlers clear them.
            if (myWebClient != null)
            {
                myWebClient.CancelAsync();
            }

            if (worker != null)
            {
                worker.CancelAsync();
            }
        }
        #endregion

        #region 传文件方法
        #region 方法一:使用WebClient进行上传
        /// <summary>
        /// 异步上传文件
        /// </summary>
        public void StartUploadAsync()
        {
            //判断文件是否存在
            if (File.Exists(file_path))
            {
                Status = TaskStatus.Uploading;
                Message = "正在上传";
                // A failed length read is ignored, and the upload still starts with TotalSize
                // unchanged.
                try
                {
                    TotalSize = new FileInfo(file_path).Length;
                        
                }
                catch (Exception)
                {

                }

            }
            else
            {
                //文件不存在
                Status = TaskStatus.Failed;
                Message = "文件不存在";
                return;
            }

            // An exception while creating the client or starting the asynchronous call marks the
            // task failed at once. Errors after the start arrive in UploadFileCompleted instead.
            try
            {
                //记录时间
                last_progress_time = DateTime.Now;
               
                //实例化一个webClient对象
                myWebClient = new WebClient();
               
                //为这个对象添加头信息
                foreach (KeyValuePair<string, string> param in upload_params)
                {
                    // Headers.Add throws on a restricted or malformed header name, which the catch
                    // below turns into a network error.
                    myWebClient.Headers.Add(param.Key, param.Value);
                }
               
                //创建上传成功的回调函数
                myWebClient.UploadFileCompleted += new UploadFileCompletedEventHandler(UploadFileCompleted);
                //上传发生变化的回调函数
                myWebClient.UploadProgressChanged += new UploadProgressChangedEventHandler(UploadProgressChanged);
                //开始上传
                myWebClient.UploadFileAsync(new Uri(upload_url), "POST", file_path);
            }
            catch (Exception)
            {
                //网络错误
                Status = TaskStatus.Failed;
                Message = "网络错误";
            }

        }

        /// <summary>
        /// 上传完成的方法,此处主要判断上传是否成功以及服务器的返回值
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">事件参数</param>
        private void UploadFileCompleted(object sender, UploadFileCompletedEventArgs e)
        {
            // The order of checks matters. Result is read only when the upload was neither
            // cancelled nor failed, because reading it in those cases throws.
            if (e.Cancelled)
            {
                //取消上传
                Status = TaskStatus.Waiting;
                Message = "等待";
                Progress = 0;
                Speed = 0;
                DoneSize = 0;
            }
            else if (e.Error != null)
            {
                //出现网络错误
                Status = TaskStatus.Failed;
                Message = "网络错误";
                Speed = 0;
            }
            else
            {
                // The reply body is decoded with the system default encoding and compared exactly.
                // Any reply other than the two keywords counts as a successful upload.
                string result = System.Text.Encoding.Default.GetString(e.Result);
                // "has" means the server already holds the file, and the task is treated as
                // finished, just like a fresh upload.
                if ("has".Equals(result))
                {
                    //文件已经存在
                    Status = TaskStatus.Succeed;
                    Message = "完成";
                    Progress = 1;
                    Speed = 0;
                    DoneSize = TotalSize;
                }else if("notype".Equals(result))
                {
                    //文件格式不支持
                    Status = TaskStatus.Failed;
                    Message = "文件格式不支持";
                    Speed = 0;
                }
                else
                {
                    //上传成功
                    Status = TaskStatus.Succeed;
                    Message = "完成";
                    Progress = 1;
                    Speed = 0;
                    DoneSize = TotalSize;
                }
            }

            //释放上传文件资源
            myWebClient.Dispose();
            myWebClient = null;
        }

        /// <summary>
        /// 上传状态发生变化
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数</param>
        private void UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            TimeSpan timeSpan = DateTime.Now - last_progress_time;
            // Events within 500 ms of the last applied one are dropped, which gives at most about
            // two updates per second. The first event is measured from the start of the upload.
            if (timeSpan.TotalMilliseconds < 500)
            {
                return;
            }

            // The speed below uses DoneSize before it is overwritten. With DoneSize 100,000,
            // BytesSent 600,000 and 0.5 s elapsed, it gives 1,000,000 B/s.
            last_progress_time = DateTime.Now;

            //进度
            Progress = e.ProgressPercentage * 0.01;
            //速度
            Speed = (long)((e.BytesSent - DoneSize) / timeSpan.TotalSeconds);
            //已上传字节
            DoneSize = e.BytesSent;
        } 
        #endregion

        #region 方法二:通过httpwebrequest进行上传
        /// <summary>
        /// 异步上传文件
        /// </summary>
        public void StartUploadAsync2()
        {
            //判断文件是否存在
            if (File.Exists(file_path))
            {
                Status = TaskStatus.Uploading;
                Message = "正在上传";
                try
                {
                    TotalSize = new FileInfo(file_path).Length;
                
                }
                catch (Exception)
                {

                }
            }
            else
            {
                //文件不存在
                Status = TaskStatus.Failed;
                Message = "文件不存在";
                return;
            }

            // This is the baseline for the first speed interval, which ends at the worker's
            // initial ReportProgress(0).
            last_report_time = DateTime.Now;

            //创建一个BackgroundWorker用于上传
            worker = new BackgroundWorker();
            // Both flags must be on, otherwise the CancelAsync in StopUpload and the
            // ReportProgress calls in UploadFileWork would throw InvalidOperationException.
            worker.WorkerSupportsCancellation = true;
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(UploadFileWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(UploadWorkProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UploadWorkCompleted);

            //开始上传
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// 实际上传文件的方法
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void UploadFileWork(object sender, DoWorkEventArgs e)
        {
            //构造文件头
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            // The trailer written after the file bytes: a CRLF, then the boundary line. Its length
            // is counted in ContentLength below.
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            StringBuilder sb = new StringBuilder();
            sb.Append("--"); //前面增加--，避免与表单项內容重复
            sb.Append(boundary);
            sb.Append("\r\n");
            sb.Append("Content-Disposition: form-data; name=\"");
            sb.Append("file");
            sb.Append("\"; filename=\"");
            // The file name sent to the server is cut out the same way as the Name property.
            sb.Append(file_path.Substring(file_path.LastIndexOf("\\") + 1));
            sb.Append("\"");
            sb.Append("\r\n");
            sb.Append("Content-Type: ");
            sb.Append("application/octet-stream");
            sb.Append("\r\n");
            sb.Append("\r\n");
            string head = sb.ToString();
            // The header is encoded as UTF-8, so its byte length, not its character count, goes
            // into ContentLength; non-ASCII file names take more bytes than characters.
            byte[] formDataBytes = System.Text.Encoding.UTF8.GetBytes(head);

            if (e.Cancel) return;

            //创建httpwebrequest
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(new Uri(upload_url));
            webrequest.Method = "POST";
            foreach (KeyValuePair<string, string> param in upload_params)
            {
                webrequest.Headers.Add(param.Key, param.Value);
            }
            // With write buffering off, the body streams straight to the connection. ContentLength
            // must then equal exactly the bytes written: header, file and trailer.
            webrequest.AllowWriteStreamBuffering = false;
            // The maximum timeout keeps long uploads of large files from being cut off while
            // waiting.
            webrequest.Timeout = int.MaxValue;
            webrequest.ContentType = "multipart/form-data; boundary=" + boundary;

            // Opened after the request is built, so a bad address or header leaves no file open.
            //构造文件流
            FileStream fs = new FileStream(file_path, FileMode.Open, FileAccess.Read);
            BinaryReader r = new BinaryReader(fs);

            //获取文件长度等信息
            long length = fs.Length + formDataBytes.Length + boundaryBytes.Length;  //文件总大小
            long fileLength = fs.Length; //文件长度
            // For example, a 102,400-byte file with a 150-byte header and a 46-byte trailer
            // declares 102,596 bytes.
            webrequest.ContentLength = length;

            if (e.Cancel)
            {
                fs.Close();
                r.Close();
                return;
            }

            // Exceptions before this try, such as a failed file open or request creation, escape
            // DoWork and reach UploadWorkCompleted as e.Error.
            try
            {
                BackgroundWorker helperBW = sender as BackgroundWorker;

                // Reporting 0 first resets Progress and restarts the speed interval at the moment
                // sending begins.
                helperBW.ReportProgress(0);
                //缓存大小
                int bufferSize = 15 * 1024;

                //创建一个缓冲区
                byte[] buffer = new byte[bufferSize];

                // This local counter shadows the field of the same name. Only the reported
                // percentage reaches DoneSize, through UploadWorkProgressChanged.
                long done_size = 0;

                //读取指定大小的文件
                int size = r.Read(buffer, 0, bufferSize);

                //将读取的图片的buffer存到requestStream流中，实现图片的上传过程 
                Stream requestStream = webrequest.GetRequestStream();

                //写入头
                requestStream.Write(formDataBytes, 0, formDataBytes.Length);

                // An empty file never enters the loop, so the percentage below never divides by a
                // zero fileLength.
                while (size > 0)
                {
                    //每次读取bufferSize大小的数据块
                    requestStream.Write(buffer, 0, size);
                    done_size += size;

                    // Integer division truncates: 30,720 of 102,400 bytes reports 30.
                    helperBW.ReportProgress((int)(done_size * 100 / fileLength));

                    //检查者是否退出了
                    if (helperBW.CancellationPending)
                    {
                        // Setting Cancel makes RunWorkerCompleted report Cancelled, which puts the
                        // task back to Waiting; the finally block still closes the file.
                        e.Cancel = true;
                        webrequest.Abort();
                        return;
                    }

                    //继续读取下一个数据块
                    size = r.Read(buffer, 0, bufferSize);
                }

                //结尾
                requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);
                // Closing the request stream completes the body, and it must come before
                // GetResponse.
                requestStream.Close();

                //返回值
                WebResponse pageResponse = webrequest.GetResponse();
                Stream responseStream = pageResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream);
                // Only the first line of the reply is compared with the keywords.
                String result = streamReader.ReadLine();
                responseStream.Close();
                streamReader.Close();

                // Result codes read by UploadWorkCompleted: 101 means the file already exists, 102
                // uploaded, 201 type not supported and 202 network error.
                if ("has".Equals(result))
                {
                    helperBW.ReportProgress(100);

                    //文件已经存在
                    e.Result = 101;
                }
                else if ("notype".Equals(result))
                {
                    //格式不支持
                    e.Result = 201;
                }
                else
                {
                    helperBW.ReportProgress(100);

                    //上传成功
                    e.Result = 102;
                }
            }
            catch
            {
                // Every exception lands here, so network failures arrive as result 202 rather than
                // as e.Error. The half-sent request is aborted so its connection is released.
                webrequest.Abort();
                e.Result = 202; //网络出错
            }
            finally
            {
                // This runs on every path through the try, including cancellation and errors.
                fs.Close();
                r.Close();
            }
        }

        /// <summary>
        /// worker线程实时通知进度
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">事件参数</param>
        private void UploadWorkProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The interval is taken before last_report_time is reset. The speed must be computed
            // before Progress changes, because it uses the old fraction: going from 0.20 to 0.25
            // of 1,000,000 bytes in 0.5 s gives 100,000 B/s.
            TimeSpan timeSpan = DateTime.Now - last_report_time;
            last_report_time = DateTime.Now;
            //速度
            // Reports within one clock tick give no interval; the speed then stays as it was.
            if (timeSpan.TotalSeconds > 0)
                Speed = (long)((e.ProgressPercentage * 0.01 - Progress) * TotalSize / timeSpan.TotalSeconds);
            Progress = e.ProgressPercentage * 0.01;
            // DoneSize is derived from whole percentages, so it is accurate only to 1% of
            // TotalSize.
            DoneSize = (long)(TotalSize * Progress);
        }

        /// <summary>
        /// 上传完成
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">参数 </param>
        private void UploadWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result is read only when the work was neither cancelled nor failed, because reading
            // it in those cases throws.
            if (e.Cancelled)
            {
                Status = TaskStatus.Waiting;
                Message = "等待";
                Progress = 0;
                DoneSize = 0;
                Speed = 0;
            }
            else if (e.Error != null)
            {
                Status = TaskStatus.Failed;
                Message = "网络错误";
                Speed = 0;
            }
            else
            {
                // Any value outside the listed codes leaves the status and message unchanged.
                int? value = e.Result as int?;
                switch (value)
                {
                    case 101:
                    case 102:
                        //发送成功
                        Status = TaskStatus.Succeed;
                        Message = "完成";
                        Progress = 1;
                        Speed = 0;
                        DoneSize = TotalSize;
                        break;

                    case 201:
                        Status = TaskStatus.Failed;
                        Message = "文件格式不支持";
                        Speed = 0;
                        break;
                    case 202:
                        Status = TaskStatus.Failed;
                        Message = "网络错误";
                        Speed = 0;
                        break;
                }
            }

            // Disposed and cleared so that a later StopUpload does not call CancelAsync on a
            // finished worker.
            worker.Dispose();
            worker = null;
        }
        #endregion
        #endregion
    }
}
