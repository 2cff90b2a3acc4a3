/*
 * Queues file uploads and keeps the number running at once within a limit, one at a time by
 * default. Tasks added to UploadTaskList are started by the collection's change handler through
 * RunUpload. Each started task reports its Status back through OnUploadTaskPropertyChanged, which
 * frees its slot and starts the next waiting task. The counter uploadCount is shared by all these
 * paths and must rise and fall exactly once per started task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace SylaTra
{
    // 网络连接管理器。有些网络连接需要串行操作，比如上传文件。
    public class LSConnectionManager
    {
        /// <summary>
        /// Subscribing here, before any task can be added, means every later change to the list
        /// reaches NotifyUploadTaskListChanged.
        /// </summary>
        public LSConnectionManager()
        {
            uploadTasks = new ObservableCollection<LSUploadFileTask>();
            uploadTasks.CollectionChanged += this.NotifyUploadTaskListChanged;
        }

        /// <summary>
        /// True while at least one started task still holds a slot in uploadCount.
        /// </summary>
        public bool IsUploading
        {
            get
            {
                return this.uploadCount > 0;
            }
        }

        /// <summary>
        /// Each task is stopped first and the list cleared after, so no task keeps running once it
        /// leaves the list.
        /// </summary>
        public void StopAllUpload()
        {
            foreach(var task in this.uploadTasks)
            {
                task.StopUpload();
            }

            this.uploadTasks.Clear();
            // Clear raises Reset without the old items, so the slots are given back here.
            this.uploadCount = 0;
        }

        /// <summary>
        /// The task is stopped even when it is not in the list; if it is, the removal also runs the
        /// Remove branch, which stops it again and unsubscribes.
        /// </summary>
        public void StopUpload(LSUploadFileTask task)
        {
            if (task != null)
            {
                task.StopUpload();
                if (this.uploadTasks.Contains(task))
                {
                    this.uploadTasks.Remove(task);
                }
            }
        }

        private void NotifyUploadTaskListChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    this.RunUpload();
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var task in e.OldItems)
                        {
                            LSUploadFileTask temp = task as LSUploadFileTask;
                            // A task removed while uploading gives back its slot here; a succeeded
                            // one gives it back in OnUploadTaskPropertyChanged.
                            if (temp.Status == LSUploadFileTask.TaskStatus.Uploading)
                                this.uploadCount--;
                            temp.StopUpload();
                            temp.PropertyChanged -= this.OnUploadTaskPropertyChanged;
                        }
                    }
                    break;

                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // The replaced task gives back its slot if it was uploading, and the new task
                    // may then start.
                    if (e.OldItems != null)
                    {
                        foreach (var task in e.OldItems)
                        {
                            LSUploadFileTask temp = task as LSUploadFileTask;
                            if (temp.Status == LSUploadFileTask.TaskStatus.Uploading)
                                this.uploadCount--;
                            temp.StopUpload();
                            temp.PropertyChanged -= this.OnUploadTaskPropertyChanged;
                        }
                    }

                    this.RunUpload();
                    break;

                // Does work only when a Reset carries old items.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    if (e.OldItems != null)
                    {
                        foreach (var task in e.OldItems)
                        {
                            LSUploadFileTask temp = task as LSUploadFileTask;
                            temp.StopUpload();
                            temp.PropertyChanged -= this.OnUploadTaskPropertyChanged;
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Walks the list in order and starts tasks whose Status is Waiting until uploadCount
        /// reaches the limit. With a limit of 2, one running and three waiting, only the first
        /// waiting task starts and the loop breaks. Only started tasks are subscribed, so only they
        /// report back here.
        /// </summary>
        private void RunUpload()
        {
            // Also covers a limit lowered below the running count: nothing new starts until enough
            // slots are given back.
            if (this.uploadCount >= this.UploadingMax)
            {
                return;
            }

            foreach (LSUploadFileTask task in this.UploadTaskList)
            {
                if (task.Status == LSUploadFileTask.TaskStatus.Waiting)
                {
                    this.uploadCount++;
                    task.PropertyChanged += this.OnUploadTaskPropertyChanged;
                    task.StartUploadAsync();

                    if (this.uploadCount >= this.UploadingMax)
                    {
                        break;
                    }
                }
            }
        }

        private void OnUploadTaskPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Status"))
            {
                LSUploadFileTask task = sender as LSUploadFileTask;

                switch (task.Status)
                {
                    // Removing the task raises the Remove branch, but its Status is already
                    // Succeed there, so the slot is given back only once, here.
                    case LSUploadFileTask.TaskStatus.Succeed:
                        if (this.UploadTaskList.Contains(task))
                        {
                            this.UploadTaskList.Remove(task);
                            this.uploadCount--;
                            this.RunUpload();
                        }
                        break;

                    case LSUploadFileTask.TaskStatus.Waiting:
                    case LSUploadFileTask.TaskStatus.Uploading:
                        break;

                    // The slot is freed but the task stays listed with Failed status; RunUpload
                    // starts only Waiting tasks, so it is not retried on its own. The Contains
                    // check keeps a task no longer listed from freeing a slot.
                    case LSUploadFileTask.TaskStatus.Failed:
                        if (this.UploadTaskList.Contains(task))
                        {
                            this.uploadCount--;
                            this.RunUpload();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        public ObservableCollection<LSUploadFileTask> UploadTaskList
        {
            get
            {
                return this.uploadTasks;
            }
        }

        /// <summary>
        /// Values of zero or below are ignored, so at least one upload can always run.
        /// </summary>
        public int UploadingMax
        {
            get
            {
                return this.uploadingMax;
            }
            set
            {
                if (value > 0)
                {
                    this.uploadingMax = value;
                }
            }
        }


        private int uploadingMax = 1;
        /// <summary>
        /// Raised only in RunUpload; lowered on success, on failure, on removal while uploading,
        /// and set to 0 by StopAllUpload.
        /// </summary>
        private int uploadCount = 0;
        private ObservableCollection<LSUploadFileTask> uploadTasks;
    }
}
