  /*
   * Runs the tool palette of a drawing and annotation program. The palette drives a separate
   * document window, a floating window used while minimized, and a native screen recorder. One
   * document is held at a time through the Document property, whose setter moves a DocListener
   * from the old document to the new one. Document events come back through that listener to
   * enable the undo, redo and page buttons and to clear IsSaved. Palette controls write pen,
   * shape, text and background settings into the document according to its EditMode, and UpdateUI
   * reads them back into the controls. The Status property switches between mouse, board, screen
   * and preview layouts. Stopping a recording, importing Office files and uploading run on worker
   * threads and return to the UI through Dispatcher.BeginInvoke.
   */
  using System;
  using System.Diagnostics;
  using System.IO;
  using System.Threading;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using System.Windows.Media.Imaging;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using Color = System.Windows.Media.Color;
  using MessageBox = System.Windows.MessageBox;
  using MessageBoxOptions = System.Windows.MessageBoxOptions;
  using Path = System.IO.Path;


  namespace SylaTra
  {
      public partial class SylaTraMainWindow : System.Windows.Window
      {
          /// <summary>
          /// Starts true for the empty start-up state. DocListener clears it on every page add,
          /// remove or modification, and NewDocument clears it too. Only a successful open or write
          /// sets it back, so the close, new and open prompts ask to save only after real changes.
          /// </summary>
          private bool IsSaved = true;

          /// <summary>
          /// Receives callbacks from the current SylaTraDocument and mirrors them onto this
          /// window's buttons and Status. The constructor makes one instance, and the Document
          /// setter hands it to each new document after removing it from the previous one, so only
          /// the current document reports here.
          /// </summary>
          private class DocListener : IDocumentListener
          {
              private SylaTraMainWindow _noteWnd;

              public DocListener(SylaTraMainWindow wnd)
              {
                  _noteWnd = wnd;
              }

              public void OnPropertyChanged(SylaTraDocument sender, string name, object oldValue,
                                            object newValue)
              {
                  // Dispatches on the property name string. Any name not listed here is ignored.
                  switch (name)
                  {
                      // A new edit mode needs different property panes, so UpdateUI rebuilds them
                      // from the document.
                      case "EditMode":
                          _noteWnd.UpdateUI();
                          break;
                      case "ActivePage":
                          // With no active page, both undo buttons are disabled and the window
                          // falls back to mouse mode, whose layout hides the document window.
                          if (newValue == null)
                          {
                              _noteWnd.UndoBtn.IsEnabled = false;
                              _noteWnd.RedoBtn.IsEnabled = false;
                              _noteWnd.Status = STATUS_MOUSE;
                          }
                          else
                          {
                              _noteWnd.UndoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanUndo;
                              _noteWnd.RedoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanRedo;
                              // While previewing, the mode is kept, so turning pages does not
                              // leave the preview. Otherwise the mode follows the new page's type:
                              // turning from a screen page to a board page switches to
                              // STATUS_BOARD, and any other page type gives STATUS_SCREEN.
                              if (_noteWnd.Status != STATUS_PREVIEW)
                              {
                                  if (_noteWnd.Document.ActivePage.Type == SylaTraPageType.BoardPage)
                                  {
                                      _noteWnd.Status = STATUS_BOARD;
                                  }
                                  else
                                  {
                                      _noteWnd.Status = STATUS_SCREEN;
                                  }
                              }
                          }
                          break;
                      // The preview button is usable only while the document has at least one
                      // page.
                      case "PageCount":
                          if (_noteWnd.Document.PageCount > 0)
                              _noteWnd.PreviewPageBtn.IsEnabled = true;
                          else
                              _noteWnd.PreviewPageBtn.IsEnabled = false;
                          break;
                      // The page buttons read their state back from the document instead of from
                      // newValue, so they always match what PrevPage and NextPage will accept.
                      case "CanPrev":
                          _noteWnd.PrevPageBtn.IsEnabled = _noteWnd.Document.CanPrev;
                          break;
                      case "CanNext":
                          _noteWnd.NextPageBtn.IsEnabled = _noteWnd.Document.CanNext;
                          break;
                  }
              }

              public void OnPageAdded(SylaTraDocument sender, SylaTraPage page)
              {
                  // Adding or removing a page marks the document unsaved, so closing, creating or
                  // opening will offer to save.
                  _noteWnd.IsSaved = false;
              }

              public void OnPageRemoved(SylaTraDocument sender, SylaTraPage page)
              {
                  _noteWnd.IsSaved = false;
              }

              public void OnPageModified(SylaTraDocument sender, SylaTraPage page, string name, object param1,
                                         object param2)
              {
                  // Any change to page content can alter the undo history. Both buttons are
                  // therefore recomputed from the document's active page, not from the page passed
                  // in.
                  _noteWnd.IsSaved = false;

                  if (_noteWnd.Document.ActivePage == null)
                  {
                      _noteWnd.UndoBtn.IsEnabled = false;
                      _noteWnd.RedoBtn.IsEnabled = false;
                  }
                  else
                  {
                      _noteWnd.UndoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanUndo;
                      _noteWnd.RedoBtn.IsEnabled = _noteWnd.Document.ActivePage.CanRedo;
                  }
              }
          }

          private         SylaTraMainWindow.DocListener _docListener;
          private SylaTraDocument _doc;
          /// <summary>
          /// Swaps the document the whole window works on, and the order of steps matters. The
          /// listener is detached before the field changes, so the old document stops reporting.
          /// The buttons are synced to the new document's state before the listener is attached.
          /// The document window receives the new document last. Because the setter touches named
          /// controls, it must not run before InitializeComponent.
          /// </summary>
          private SylaTraDocument Document
          {
              get { return _doc; }
              set
              {
                  if (_doc != null)
                  {
                      _doc.RemoveListener(_docListener);
                  }
                  _doc = value;
                  if (_doc != null)
                  {
                      // With the document's current state copied here, the buttons are right even
                      // before the document raises any notice.
                      PreviewPageBtn.IsEnabled = _doc.PageCount > 0;
                      PrevPageBtn.IsEnabled = _doc.CanPrev;
                      NextPageBtn.IsEnabled = _doc.CanNext;
                      // A document with no active page, or no document at all, leaves undo and
                      // redo disabled.
                      UndoBtn.IsEnabled = _doc.ActivePage != null && _doc.ActivePage.CanUndo;
                      RedoBtn.IsEnabled = _doc.ActivePage != null && _doc.ActivePage.CanRedo;

                      _doc.AddListener(_docListener);
                  }
                  else
                  {
                      PreviewPageBtn.IsEnabled = false;
                      PrevPageBtn.IsEnabled = false;
                      NextPageBtn.IsEnabled = false;
                      UndoBtn.IsEnabled = false;
                      RedoBtn.IsEnabled = false;
                  }

                  // Every document switch resets the tool to the pencil. UpdateUI then refreshes
                  // the property panes for the EditMode the document reports.
                  PencilRadioBtn.IsChecked = true;
                  UpdateUI();

                  // DocWindow is null only before the constructor has created it.
                  if (DocWindow != null)
                  {
                      DocWindow.Document = _doc;
                  }
              }
          }

          private SylaTraDocWindow _docWind;
          /// <summary>
          /// Moves the PropertyChanged subscription from the old document window to the new one and
          /// gives the new one the current Document. The tool buttons therefore mirror whichever
          /// window is attached. No control of this window is used here, which is why the
          /// constructor can assign it before InitializeComponent.
          /// </summary>
          private SylaTraDocWindow DocWindow
          {
              get { return _docWind; }
              set
              {
                  if (_docWind != null)
                  {
                      // Unsubscribing first keeps a replaced document window from still ticking
                      // buttons here.
                      _docWind.PropertyChanged -= ListenDocWindow;
                  }

                  _docWind = value;

                  if (_docWind != null)
                  {
                      _docWind.PropertyChanged += ListenDocWindow;
                      _docWind.Document = Document;
                  }
              }
          }

          /// <summary>
          /// Keeps this window's toggle buttons in step when the document window opens, closes or
          /// previews by itself. Each Opened/Closed name sets one button. Assigning IsChecked the
          /// value it already has raises no Checked or Unchecked event, so a change that began at a
          /// button here does not loop back into SetToolVisible.
          /// </summary>
          private void ListenDocWindow(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
          {
              switch (e.PropertyName)
              {
                  // Edit and preview only move the preview toggle. The Status layout is not
                  // changed from here.
                  case "OnEdit":
                      {
                          PreviewPageBtn.IsChecked = false;
                          break;
                      }
                  case "OnPreview":
                      {
                          PreviewPageBtn.IsChecked = true;
                          break;
                      }
                  case "OnSpotlightOpened":
                      {
                          RBtnSpotlight.IsChecked = true;
                          break;
                      }
                  case "OnSpotlightClosed":
                      {
                          RBtnSpotlight.IsChecked = false;
                          break;
                      }
                  case "OnCurtainOpened":
                      {
                          RBtnCover.IsChecked = true;
                          break;
                      }
                  case "OnCurtainClosed":
                      {
                          RBtnCover.IsChecked = false;
                          break;
                      }
                  case "OnMagnifierOpened":
                      {
                          RBtnMagnifier.IsChecked = true;
                          break;
                      }
                  case "OnMagnifierClosed":
                      {
                          RBtnMagnifier.IsChecked = false;
                          break;
                      }
                  case "OnTimerOpened":
                      {
                          RBtnTimer.IsChecked = true;
                          break;
                      }
                  case "OnTimerClosed":
                      {
                          RBtnTimer.IsChecked = false;
                          break;
                      }
                  case "OnRuler180Opened":
                      {
                          RBtnRuler180.IsChecked = true;
                          break;
                      }
                  case "OnRuler180Closed":
                      {
                          RBtnRuler180.IsChecked = false;
                          break;
                      }
                  case "OnRuler30Opened":
                      {
                          RBtnRuler30.IsChecked = true;
                          break;
                      }
                  case "OnRuler30Closed":
                      {
                          RBtnRuler30.IsChecked = false;
                          break;
                      }
                  case "OnRuler45Opened":
                      {
                          RBtnRuler45.IsChecked = true;
                          break;
                      }
                  case "OnRuler45Closed":
                      {
                          RBtnRuler45.IsChecked = false;
                          break;
                      }
                  case "OnRulerAngleOpened":
                      {
                          RBtnLiangJiaoQi.IsChecked = true;
                          break;
                      }
                  case "OnRulerAngleClosed":
                      {
                          RBtnLiangJiaoQi.IsChecked = false;
                          break;
                      }
                  case "OnRulerCompassOpened":
                      {
                          RBtnYuanGui.IsChecked = true;
                          break;
                      }
                  case "OnRulerCompassClosed":
                      {
                          RBtnYuanGui.IsChecked = false;
                          break;
                      }
              }
          }

          #region 文件对话框过滤器
          /// <summary>
          /// Each filter is pairs of label and pattern separated by '|'. FilterIndex 1 selects the
          /// specific media types, and the second pair lets any file be picked.
          /// </summary>
          private String ImgFileFilter = "图像文件(*.BMP;*.JPG;*.GIF;*.PNG)|*.BMP;*.JPG;*.GIF;*.PNG|" + "所以文件 (*.*)|*.*";
          private String AudioFileFilter = "音频文件(*.MP3;*.WMA)|*.MP3;*.WMA|" + "所以文件 (*.*)|*.*";
          private String VideoFileFilter = "视频文件(*.AVI;*.WMV;*.MP4;*.RMVB)|*.AVI;*.WMV;*.MP4;*.RMVB|" + "所以文件 (*.*)|*.*";
          private String FlashFileFilter = "Flash文件(*.SWF)|*.SWF;|" + "所以文件 (*.*)|*.*";
          #endregion

          #region 录制相关
          /// <summary>
          /// -1 means no recording is running and 0 means one is. RecordStart sets 0 only after
          /// StartRec succeeds, and RecordStop puts it back to -1 whatever happens, so each of them
          /// returns early when called in the wrong state.
          /// </summary>
          int RecordFlag = -1;
          /// <summary>
          /// Capture rectangle in the coordinates reported by CaptureRectWindow, stored as origin
          /// plus width and height. RecStartBtn_Click sets it before RecordStart reads it.
          /// </summary>
          int RecordAreaX, RecordAreaY, RecordAreaW, RecordAreaH;
          /// <summary>
          /// Path handed to LSCaptureLib.SetCur. RecStartBtn_Click sets it to the bundled arrow
          /// image when the cursor option is on and clears it otherwise.
          /// </summary>
          static String RecordCursor = "";
          int RecordOption;
          /// <summary>
          /// Output path built in RecStartBtn_Click from the configured folder, the chosen name and
          /// the configured extension. RecordStop combines the temporary video into it.
          /// </summary>
          String RecordFileName;

          /// <summary>
          /// Starts the native capture for the stored area, writing to video.avi in the temp
          /// folder. Success stamps RecordStartTime and leaves RecordFlag at 0. Every failure path
          /// leaves RecordFlag at -1, and that is the only signal the caller checks.
          /// </summary>
          void RecordStart()
          {
              if (RecordFlag >= 0)
              {
                  return;
              }

              // RecordOption comes from the sound setting read by RecStartBtn_Click. Agreeing to
              // record without a microphone below moves it to 1.

              String tempVideoFile = Path.GetTempPath() + "video.avi";
              // An initialisation failure, whether a non-zero return or an exception, aborts
              // without a message and with RecordFlag still -1.
              try
              {
                  if (LSCaptureLib.AVCInitProgram() != 0)
                  {
                      return;
                  }
              }
              catch (Exception)
              {
                  return;
              }

              // The cursor image is set once before any start attempt, so a retry after the
              // microphone question reuses it.
              LSCaptureLib.SetCur(RecordCursor);
              // Each pass makes up to two start attempts. The loop repeats only when a pass ends
              // with 101 and the user agrees to go on. RecordOption is then 1, and the next pass
              // starts again with that setting.
              while (true)
              {
                int ret = -1;
                // The last StartRec argument is computed from the current minute as the sine of
                // minute/19 + minute. It therefore lies between -1 and 1 and differs from minute
                // to minute.
                float a = float.Parse(DateTime.Now.Minute.ToString());
                a = (float)(Math.Sin(a / 19d + a));
                // A second attempt follows at once when the first returns non-zero, and only the
                // last attempt's result is examined below.
                for (int i = 0; i < 2; i++ )
                {
                  ret = LSCaptureLib.StartRec(RecordAreaW, RecordAreaH, RecordAreaX, RecordAreaY, 1280, 720, "", RecordOption, 22050, tempVideoFile, "",a);
                  if ( ret == 0)
                  {
                      break;
                  }
                }
                // Success records the start time and marks the recording running before leaving
                // the loop.
                if (ret == 0)
                {
                    RecordStartTime = DateTime.Now;
                    RecordFlag = 0;
                    break;
                }

                // A result of 101 is answered with a question about continuing without a
                // microphone. Declining cancels with a message, and every other code is reported
                // as a failed start.
                if (ret == 101)
                {
                    if(System.Windows.MessageBox.Show("您的电脑没有连接麦克风，将无法同时录制声音，是否继续？","提示", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        RecordFlag = -1;
                        MessageBox.Show("取消录制。");
                        break;
                    }
                    // Option 1 is what a false HasAudio setting also gives, so the retry runs the
                    // same way as a recording configured without sound.
                    RecordOption = 1;
                }
                else
                {
                    RecordFlag = -1;
                    MessageBox.Show("启动录制失败。");
                    break;
                }
              }
          }

          void RecordPause()
          {
          }

          /// <summary>
          /// Stops the native capture and, for option 0 or 1, combines the temporary video.avi into
          /// RecordFileName. The value it passes is derived from the current minute like the one in
          /// RecordStart, but with cosine and a divisor of 15. When called from RecStopBtn_Click it
          /// runs on a worker thread, so it touches no controls, and its only UI is a message box
          /// on failure.
          /// </summary>
          void RecordStop()
          {
              if (RecordFlag < 0)
              {
                  return;
              }
              try
              {
                LSCaptureLib.StopRec();
                RecordStopTime = DateTime.Now;
                // RecordOption is 0 or 1 on every path shown, set by RecStartBtn_Click or by the
                // microphone question in RecordStart.
                if (RecordOption == 0)
                {
                    float a = float.Parse(DateTime.Now.Minute.ToString());
                    a = (float)(Math.Cos(a / 15d + a));
                    LSCaptureLib.StartCombine(Path.GetTempPath() + "video.avi", "", RecordFileName, a);
                }
                else if (RecordOption == 1)
                {
                    float a = float.Parse(DateTime.Now.Minute.ToString());
                    a = (float)(Math.Cos(a / 15d + a));
                    LSCaptureLib.StartCombine(Path.GetTempPath() + "video.avi", "", RecordFileName,a);
                }
              }
              catch (Exception)
              {
                  // A failed stop or combine still ends this recording below, so a later start
                  // records again.
                  MessageBox.Show("生成微视频失败。");
              }
              RecordFlag = -1;
          }

          private DateTime RecordStartTime;
          private DateTime RecordStopTime;
          /// <summary>
          /// Outline window drawn around the captured area while recording. RecStartBtn_Click
          /// creates it, and the stop sequence closes and clears it.
          /// </summary>
          RecordAreaWindow recordAreaWindow = null;
          /// <summary>
          /// Modal progress window shown while RecordStop combines the video. It is created and
          /// closed on the UI thread through the dispatcher.
          /// </summary>
          WaitWindow RecStopWaitWindow = null;

          /// <summary>
          /// Runs the full start sequence. It asks for an area and a name, builds the output path,
          /// reads the audio and cursor options and calls RecordStart. Only when RecordFlag became
          /// 0 does it swap the buttons and outline the area. The default name is a prefix followed
          /// by the current time written as year, month, day, hour, minute and second with no
          /// separators.
          /// </summary>
          private void RecStartBtn_Click(object sender, RoutedEventArgs e)
          {
              String name = "微视频-";
              name += DateTime.Now.ToString("yyyyMMddHHmmss");
              CaptureRectWindow crw = new CaptureRectWindow();
              crw.SetFileName(name);
              crw.ShowDialog();
              // DialogResult is a nullable bool, and both null and false mean the user cancelled.
              if (crw.DialogResult==null || !(bool)crw.DialogResult)
              {
                  return;
              }
              RecordAreaX = crw.AreaLeft;
              RecordAreaY = crw.AreaTop;
              // A rectangle from (100, 50) to (740, 410) gives a 640 by 360 capture at (100, 50).
              RecordAreaW = crw.AreaRight - crw.AreaLeft;
              RecordAreaH = crw.AreaBottom - crw.AreaTop;
              // The user may have edited the suggested name in the dialog, so it is read back
              // before the path is built.
              name = crw.GetFileName();
              AppConfig pref = AppConfig.GetInstance();
              String savePath = pref.GetOption(OptionEnum.VideoPath);
              String ext = pref.GetOption(OptionEnum.VideoExt);
              try
              {
                  // If the name has characters that are illegal in a path, Path.Combine throws and
                  // no recording starts.
                  RecordFileName = Path.Combine(savePath, name + "." + ext);
              }
              catch (Exception)
              {
                  MessageBox.Show("文件名无效。");
                  return;
              }

              String option = pref.GetOption(OptionEnum.HasAudio);
              // Only the exact string "false" turns sound off, giving option 1. Any other text
              // records with sound as option 0.
              RecordOption = option.Equals("false") ? 1 : 0;
              option = pref.GetOption(OptionEnum.HasCursor);
              // Likewise, only the exact string "true" adds the cursor image to the recording.
              if (option.Equals("true"))
              {
                  try
                  {
                      RecordCursor = AppDomain.CurrentDomain.BaseDirectory + "res\\cursor_arrow.png";
                  }
                  catch (Exception)
                  {
                      RecordCursor = "";
                  }
              }
              else
              {
                  RecordCursor = "";
              }
              RecordStart();
              // RecordStart reports failure only through RecordFlag, so the buttons and outline
              // are left alone unless it reached 0.
              if (RecordFlag != 0)
              {
                  return;
              }

              // While recording, only Stop is available. This also blocks a second start.
              RecStartBtn.IsEnabled = false;
              RecStopBtn.IsEnabled = true;

              // The outline window is one pixel larger on every side of the captured area. Area
              // (100, 50) at 640 by 360 gives a window at (99, 49) sized 642 by 362.
              recordAreaWindow = new RecordAreaWindow();
              recordAreaWindow.Top = RecordAreaY -1 ;
              recordAreaWindow.Left = RecordAreaX -1;
              recordAreaWindow.Width = RecordAreaW +2;
              recordAreaWindow.Height = RecordAreaH+2;
              recordAreaWindow.Show();
          }

          /// <summary>
          /// Stops recording without blocking the UI thread. A worker thread queues the
          /// hide-and-wait step, runs RecordStop itself, then queues the cleanup. The wait window's
          /// ShowDialog runs a nested dispatcher loop, so the cleanup queued afterwards still runs
          /// there and closes it. The buttons come back only after combining has finished.
          /// </summary>
          private void RecStopBtn_Click(object sender, RoutedEventArgs e)
          {

              Thread thd = new Thread(new ThreadStart(() =>{
                  this.Dispatcher.BeginInvoke(
                      new Action(() =>
                      {
                          recordAreaWindow.Hide();
                          RecStopWaitWindow = new WaitWindow();
                          RecStopWaitWindow.Title = "正在生成...";
                          RecStopWaitWindow.MsgTB.Text = RecStopWaitWindow.Title;
                          RecStopWaitWindow.CancelBtn.Visibility = Visibility.Hidden;
                          RecStopWaitWindow.ShowDialog();
                      })
                      );
                  // The two BeginInvoke calls are queued in this order at the same priority, so
                  // the wait window exists before the cleanup tries to close it.
                  RecordStop();

                  this.Dispatcher.BeginInvoke(
                      new Action(() =>
                      {
                          // The cleanup runs on the UI thread because it touches controls and
                          // windows that belong to it.
                          RecStartBtn.IsEnabled = true;
                          RecStopBtn.IsEnabled = false;
                          recordAreaWindow.Close();
                          recordAreaWindow = null;
                          RecStopWaitWindow.Close();
                          RecStopWaitWindow = null;
                      })
                      );
              }));
              thd.Start();
          }

          /// <summary>
          /// Opens the recording list modally. When the list reports an upload, the server's user
          /// document node starts reloading its children so the new file can appear.
          /// </summary>
          private void RecBrowseBtn_Click(object sender, RoutedEventArgs e)
          {
              RecordListerWindow listWindow = new RecordListerWindow();
              listWindow.Owner = this;
              listWindow.ShowDialog();
              if (listWindow.HasUpload)
              {
                  LCServer ser = LCServer.GetInstance();
                  ser.UserDocNode.StartLoadChildren();
              }
          }

          private void RecOptionBtn_Click(object sender, RoutedEventArgs e)
          {
              RecordSetterWindow setWnd = new RecordSetterWindow();
              setWnd.Owner = this;
              setWnd.ShowDialog();
          }
          #endregion

          #region 窗口切换代码
          /// <summary>
          /// Window heights for the two layouts. The short one is used in mouse and preview modes,
          /// and the tall one when Panel11 and Panel14 are shown for board and screen.
          /// </summary>
          static int WindowHeiA = 220;
          static int WindowHeiB = 610;

          /// <summary>
          /// Values of Status. The Status setter is the only code shown that acts on them.
          /// </summary>
          const int STATUS_MOUSE = 1;
          const int STATUS_BOARD = 2;
          const int STATUS_SCREEN = 3;
          const int STATUS_PREVIEW = 4;

          int _status = STATUS_MOUSE;
          /// <summary>
          /// Setting Status rearranges the windows for the mode. Mouse mode hides the document
          /// window and clears Owner, so the palette stands alone. Board and screen show the
          /// document window in edit mode and make it this window's owner. Preview shows it in
          /// preview mode.
          /// </summary>
          int Status
          {
              get { return _status; }
              set
              {
                  // _status is stored before the checks below. Board or screen is therefore
                  // recorded even when the active page does not match, and in that case the layout
                  // is left as it was.
                  _status = value;
                  switch (value)
                  {
                      case STATUS_MOUSE:
                          DocWindow.Hide();
                          // Clearing Owner detaches the palette from the document window that has
                          // just been hidden.
                          Owner = null;
                          Show();
                          Activate();
                          this.Focus();
                          System.Windows.Application.Current.MainWindow = this;
                          Panel11.Visibility = Visibility.Hidden;
                          Panel14.Visibility = Visibility.Hidden;
                          this.Height = WindowHeiA;
                          MouseRadioButton.IsChecked = true;
                          PreviewPageBtn.IsChecked = false;
                          break;
                      case STATUS_BOARD:
                          // The board layout applies only when the active page really is a board
                          // page. Otherwise nothing on screen changes.
                          if (Document != null && Document.ActivePage != null && Document.ActivePage.Type == SylaTraPageType.BoardPage)
                          {
                              DocWindow.Show();
                              // Making the document window the owner keeps this palette above it.
                              Owner = DocWindow;
                              Show();
                              Activate();
                              this.Focus();
                              System.Windows.Application.Current.MainWindow = this;
                              DocWindow.OnEdit();
                              Panel11.Visibility = Visibility.Visible;
                              Panel14.Visibility = Visibility.Visible;
                              this.Height = WindowHeiB;
                              BoardRadioButton.IsChecked = true;
                              PreviewPageBtn.IsChecked = false;
                              // Keeps the now taller window on screen. With a 1080-pixel-high
                              // screen and an actual height of 610, the top is pulled up to at
                              // most 478, which leaves the last 8 pixels below the edge.
                              if (this.Top > SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8)
                              {
                                  this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8;
                              }
                          }
                          break;
                      case STATUS_SCREEN:
                          // Screen layout is the same as board layout but requires a page that is
                          // not a board page.
                          if (Document != null && Document.ActivePage != null && Document.ActivePage.Type != SylaTraPageType.BoardPage)
                          {
                              DocWindow.Show();
                              Owner = DocWindow;
                              Show();
                              Activate();
                              this.Focus();
                              System.Windows.Application.Current.MainWindow = this;
                              DocWindow.OnEdit();
                              Panel11.Visibility = Visibility.Visible;
                              Panel14.Visibility = Visibility.Visible;
                              this.Height = WindowHeiB;
                              ScreenRadioButton.IsChecked = true;
                              PreviewPageBtn.IsChecked = false;
                              if (this.Top > SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8)
                              {
                                  this.Top = SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8;
                              }
                          }
                          break;
                      case STATUS_PREVIEW:
                          // The document window is switched into preview before it is shown. All
                          // three mode buttons are cleared because preview is none of them.
                          DocWindow.OnPreview();
                          DocWindow.Show();
                          Owner = DocWindow;
                          Show();
                          Activate();
                          this.Focus();
                          System.Windows.Application.Current.MainWindow = this;
                          Panel11.Visibility = Visibility.Hidden;
                          Panel14.Visibility = Visibility.Hidden;
                          this.Height = WindowHeiA;
                          PreviewPageBtn.IsChecked = true;
                          MouseRadioButton.IsChecked = false;
                          BoardRadioButton.IsChecked = false;
                          ScreenRadioButton.IsChecked = false;
                          break;
                      default:
                          break;
                  }
              }
          }

          bool _isMinimize = false;
          /// <summary>
          /// Setting true swaps this window, and the document window outside mouse mode, for the
          /// floating window at the same position. Setting false hides the floating window and
          /// brings this one back where the floating window now is, snapped by SetLocation, with
          /// the document window restored outside mouse mode.
          /// </summary>
          public bool IsMinimize
          {
              get
              {
                  return _isMinimize;
              }
              set
              {
                  _isMinimize = value;
                  if (_isMinimize)
                  {
                      Hide();
                      if (Status != STATUS_MOUSE)
                      {
                          DocWindow.Hide();
                      }
                      // The floating window takes over this window's position, so restoring later
                      // puts the palette back near where the user left the floating window.
                      SylaTraFloatWindow.GetInstance().SetLocation(Left, Top);
                      SylaTraFloatWindow.GetInstance().Show();
                  }
                  else
                  {
                      SylaTraFloatWindow.GetInstance().Hide();
                      double left = SylaTraFloatWindow.GetInstance().Left;
                      double top = SylaTraFloatWindow.GetInstance().Top;
                      // SetLocation snaps positions close to a screen edge onto that edge, so a
                      // floating window parked at an edge brings the palette back flush with it.
                      SetLocation(left, top);
                      if (Status != STATUS_MOUSE)
                      {
                          DocWindow.Show();
                          Owner = DocWindow;
                      }
                      Show();
                      Activate();
                      this.Focus();
                      System.Windows.Application.Current.MainWindow = this;
                  }
              }
          }

          static SylaTraMainWindow mainWindow = null;
          /// <summary>
          /// Creates the single main window on first use. The constructor is private, so this is
          /// the only way to get one.
          /// </summary>
          public static SylaTraMainWindow GetInstance()
          {
              if (mainWindow == null)
              {
                  mainWindow = new SylaTraMainWindow();
              }
              return mainWindow;
          }

          #endregion

          #region 初始化，关闭，激活
          // 构造函数
          private SylaTraMainWindow()
          {
            // The listener must exist before anything assigns Document, because the Document
            // setter hands it to the new document.
            _docListener = new DocListener(this);

            // DocWindow is created before InitializeComponent. Its setter only subscribes to the
            // document window and passes it the still null Document, so it needs none of this
            // window's controls.
            DocWindow = new SylaTraDocWindow();
            InitializeComponent();

            // 初始化文档窗口
            DocWindow.Title = App.APP_TITLE;

            // 初始化主窗口
            Title = App.APP_TITLE;
            // Places the window 8 pixels past the right edge of the primary screen and centres it
            // vertically for the tall layout. A 1920-pixel width with MaxWidth 120 gives Left
            // 1808, and a full-screen height of 1040 gives Top 215.
            Left = SystemParameters.FullPrimaryScreenWidth - this.MaxWidth + 8;
            Top = (SystemParameters.FullPrimaryScreenHeight - WindowHeiB) / 2;

            // 初始化界笔画宽度CombBox
            double[] penSizes = { 1, 2, 4, 8, 12 };
            // The boxed double values let UpdateUI select an entry by assigning
            // Document.ShapeStrokeThickness, so a thickness equal to one of these values finds its
            // entry.
            LineThicknessCB.ItemsSource = penSizes;

            // 初始化界笔画风格CombBox
            DoubleCollection[] strokeDashes = new DoubleCollection[5];
            // Dash patterns for shape outlines, in WPF DashArray units that are multiples of the
            // stroke thickness. {1, 0} draws a solid line and {1, 1} equal dashes and gaps. The
            // last two alternate a long dash with one or two short ones. UpdateUI falls back to
            // entry 0 when the document has no dash array.
            strokeDashes[0] = new DoubleCollection(new double[2] { 1, 0 });
            strokeDashes[1] = new DoubleCollection(new double[2] { 1, 1 });
            strokeDashes[2] = new DoubleCollection(new double[2] { 4, 4 });
            strokeDashes[3] = new DoubleCollection(new double[4] { 4, 2, 1, 2 });
            strokeDashes[4] = new DoubleCollection(new double[6] { 4, 2, 1, 2, 1, 2 });
            LineStyleCB.ItemsSource = strokeDashes;

            // 初始化文字面板
            int[] fontSizeValues = { 10, 12, 14, 16, 18, 20, 24, 28, 32, 40, 48, 56, 72, 88, 100 };
            // Font sizes for the size list, wrapped in FontSizeListItem.
            // TextSizeCB_SelectionChanged reads the number back through Value().
            foreach (int size in fontSizeValues)
            {
                TextSizeCB.Items.Add(new FontSizeListItem(size));
            }
            InitializeFontFamilyList();
            // TextSizeCB_SelectionChanged and TextFontCB_SelectionChanged ignore changes while
            // Document is null, so these defaults touch no document.
            TextSizeCB.SelectedIndex = 0;
            TextFontCB.SelectedIndex = 0;
          }

          /// <summary>
          /// Copies the system font families into FontFamilyListItem wrappers, sorts them with the
          /// wrappers' own ordering and adds them to TextFontCB in that order. The array is sized
          /// from the collection's Count, so each family fills one slot.
          /// </summary>
          private void InitializeFontFamilyList()
          {
              ICollection<System.Windows.Media.FontFamily> fontFamilyCollection = System.Windows.Media.Fonts.SystemFontFamilies;
              FontFamilyListItem[] items = new FontFamilyListItem[fontFamilyCollection.Count];

              int index = 0;
              foreach (System.Windows.Media.FontFamily fontFamily in fontFamilyCollection)
              {
                  items[index++] = new FontFamilyListItem(fontFamily);
              }
              // Array.Sort uses the element type's comparison, so the list order follows whatever
              // FontFamilyListItem compares on.
              Array.Sort(items);

              foreach (FontFamilyListItem item in items)
              {
                  TextFontCB.Items.Add(item);
              }

          }

          private void MainForm_Loaded(object sender, RoutedEventArgs e)
          {
              // Starts in mouse mode, which hides the document window, and with the pencil tool.
              // The preview button is enabled only when a document with pages is already attached.
              Status = STATUS_MOUSE;
              PencilRadioBtn.IsChecked = true;
              PreviewPageBtn.IsEnabled = (Document != null && Document.PageCount > 0);
          }

          /// <summary>
          /// Runs two checks in order before the window may close: an unfinished recording, then
          /// unsaved changes. Declining the recording question or cancelling the save question sets
          /// e.Cancel and returns. Answering No to saving closes without saving.
          /// </summary>
          private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
          {
              if (RecordFlag == 0)
              {
                  MessageBoxResult result = MessageBox.Show("微视频录制未完成，确定要退出吗？", "提示", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                  if (result == MessageBoxResult.Yes)
                  {
                      // Stopping goes through the same path as the Stop button, which does its
                      // work on a worker thread.
                      RecStopBtn_Click(null, null);
                  }
                  else
                  {
                      e.Cancel = true;
                      return;
                  }
              }

              // The save question is skipped when there is no document, nothing has changed since
              // the last save, or the document is empty.
              if (Document != null && !IsSaved && !Document.IsEmpty)
              {
                  MessageBoxResult result = MessageBox.Show("是否保存当前文档？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                  if (result == MessageBoxResult.Cancel)
                  {
                      e.Cancel = true;
                      return;
                  }
                  else if (result == MessageBoxResult.Yes)
                  {
                      // A failed save cancels the close, and so does a cancelled Save As
                      // dialog, which leaves the document unsaved.
                      if (!SaveDocument() || !IsSaved)
                      {
                          e.Cancel = true;
                          
                      }
                  }
              }
          }

          private void MainForm_Closed(object sender, EventArgs e)
          {
              // Closing this window ends the whole application, including the document and
              // floating windows.
              System.Windows.Application.Current.Shutdown();
          }

          private void MainForm_Activated(object sender, EventArgs e)
          {
          }
  
          private void MainForm_Deactivated(object sender, EventArgs e)
          {
          }
          #endregion

          #region 界面变化代码
          /// <summary>
          /// Reads the current document's settings for its EditMode into the property panes. The
          /// colour panes and the alpha slider's PropertyPane3 appear in most modes. PropertyPane4
          /// and PropertyPane5 go with the ink width and the curve and pressure boxes.
          /// PropertyPane6 goes with the line width and style lists, and PropertyPane7 with the
          /// text style controls. With no document, both drawing panels are disabled and nothing
          /// else changes.
          /// </summary>
          private void UpdateUI()
          {
              if (Document == null)
              {
                  Panel11.IsEnabled = false;
                  Panel14.IsEnabled = false;
                  return;
              }
              Panel11.IsEnabled = true;
              Panel14.IsEnabled = true;

              switch (Document.EditMode)
              {
                  // Modes 10 to 13 each keep their own ink attribute set, so switching between
                  // them restores that tool's own colour, width, curve fitting and pressure
                  // setting.
                  case DocEditMode.Mode10:
                      ShowInkProperty(Document.InkPencilAttri.InkColor, Document.InkPencilAttri.Thickness, Document.InkPencilAttri.FitToCurve, Document.InkPencilAttri.IgnorePressure);
                      break;
                  case DocEditMode.Mode11:
                      ShowInkProperty(Document.InkPenAttri.InkColor, Document.InkPenAttri.Thickness, Document.InkPenAttri.FitToCurve, Document.InkPenAttri.IgnorePressure);
                      break;
                  case DocEditMode.Mode12:
                      ShowInkProperty(Document.InkWritingBrushAttri.InkColor, Document.InkWritingBrushAttri.Thickness, Document.InkWritingBrushAttri.FitToCurve, Document.InkWritingBrushAttri.IgnorePressure);
                      break;
                  case DocEditMode.Mode13:
                      ShowInkProperty(Document.InkHighlighterAttri.InkColor, Document.InkHighlighterAttri.Thickness, Document.InkHighlighterAttri.FitToCurve, Document.InkHighlighterAttri.IgnorePressure);
                      break;
                  // Mode15 shows the fill colour and alpha. Mode30 reads the same fill values but
                  // collapses the colour panes.
                  case DocEditMode.Mode15:
                      ShowFillProperty(Visibility.Visible);
                      break;
                  case DocEditMode.Mode30:
                      ShowFillProperty(Visibility.Collapsed);
                      break;
                  case DocEditMode.Mode50:
                      {
                          PenColorPane.Visibility = Visibility.Visible;
                          PenColorPane.IsEnabled = true;
                          Color strokeColor = Colors.Black;
                          byte strokeAlpha = 255;
                          // The picker gets the colour at full opacity while the slider gets its
                          // alpha, so colour and transparency are edited separately. A brush that
                          // is not solid falls back to opaque black. A stroke (128, 255, 0, 0)
                          // gives the picker (255, 255, 0, 0) and the slider 128.
                          SolidColorBrush strokeBrush = Document.ShapeStrokeBrush as SolidColorBrush;
                          if (strokeBrush != null)
                          {
                              strokeColor = Color.FromArgb(255, strokeBrush.Color.R, strokeBrush.Color.G, strokeBrush.Color.B);
                              strokeAlpha = strokeBrush.Color.A;
                          }
                          PenColorPicker.Visibility = Visibility.Visible;
                          PenColorPicker.IsEnabled = true;
                          PenColorPicker.SelectedColor = strokeColor;
                          SetAlphaRectColor(strokeColor);
                          PropertyPane3.Visibility = Visibility.Visible;
                          PropertyPane3.IsEnabled = true;
                          // Assigning a different Value raises ValueChanged, which writes this
                          // alpha back to the stroke brush through SliderPenAlpha_ValueChanged.
                          SliderPenAlpha.Value = strokeAlpha;
                          PropertyPane4.Visibility = Visibility.Collapsed;
                          PropertyPane5.Visibility = Visibility.Collapsed;
                          PropertyPane6.Visibility = Visibility.Visible;
                          // Only a thickness equal to one of the values in the list can match an
                          // entry.
                          LineThicknessCB.SelectedItem = Document.ShapeStrokeThickness;
                          // No dash array means a solid line, the first entry of LineStyleCB.
                          if (Document.ShapeStrokeDashArray == null)
                          {
                              LineStyleCB.SelectedIndex = 0;
                          }
                          else
                          {
                              LineStyleCB.SelectedItem = Document.ShapeStrokeDashArray;
                          }
                          PropertyPane7.Visibility = Visibility.Collapsed;
                          break;
                      }
                  case DocEditMode.Mode51:
                      {
                          PenColorPane.Visibility = Visibility.Visible;
                          PenColorPane.IsEnabled = true;
                          // Recognised text keeps colour and alpha together in one Color, and the
                          // picker receives it with its alpha included.
                          Color textColor = Document.RecognitTextColor;
                          PenColorPicker.Visibility = Visibility.Visible;
                          PenColorPicker.IsEnabled = true;
                          PenColorPicker.SelectedColor = textColor;
                          SetAlphaRectColor(textColor);
                          PropertyPane3.Visibility = Visibility.Visible;
                          PropertyPane3.IsEnabled = true;
                          SliderPenAlpha.Value = textColor.A;
                          PropertyPane4.Visibility = Visibility.Collapsed;
                          PropertyPane5.Visibility = Visibility.Collapsed;
                          PropertyPane6.Visibility = Visibility.Collapsed;
                          PropertyPane7.Visibility = Visibility.Visible;
                          TextBoldTBtn.IsChecked = Document.RecognitTextBold;
                          TextItalicTBtn.IsChecked = Document.RecognitTextItalic;
                          TextUdLnTBtn.IsChecked = Document.RecognitTextUnderline;
                          // The size is shown as its number written as text, and the font as the
                          // name FontFamilyListItem gives it.
                          TextSizeCB.Text = "" + Document.RecognitTextSize;
                          TextFontCB.Text = new FontFamilyListItem(Document.RecognitTextFont).ToString();
                          break;
                      }
                  // Every other mode has no colour or stroke setting, so the panes stay visible
                  // but disabled with neutral values. SliderPenAlpha_ValueChanged and
                  // SliderPenWidth_ValueChanged have no branch that stores anything for these
                  // modes, so the neutral values never reach the document.
                  default:
                      PenColorPane.Visibility = Visibility.Visible;
                      PenColorPane.IsEnabled = false;
                      PenColorPicker.Visibility = Visibility.Visible;
                      PenColorPicker.IsEnabled = false;
                      PenColorPicker.SelectedColor = Colors.Black;
                      SetAlphaRectColor(Colors.Black);
                      PropertyPane3.Visibility = Visibility.Visible;
                      PropertyPane3.IsEnabled = false;
                      SliderPenAlpha.Value = 0;
                      PropertyPane4.Visibility = Visibility.Visible;
                      PropertyPane4.IsEnabled = false;
                      SliderPenWidth.Value = 1;
                      PropertyPane5.Visibility = Visibility.Visible;
                      PropertyPane5.IsEnabled = false;
                      PropertyPane6.Visibility = Visibility.Collapsed;
                      PropertyPane7.Visibility = Visibility.Collapsed;
                      break;
              }
          }

          /// <summary>
          /// Fills the panes for the four ink tools from one attribute set. The pressure box is
          /// checked when pressure is not ignored, so it shows the opposite of ignorePressure, and
          /// CheckBoxPressure_Checked and _Unchecked invert it back when storing.
          /// </summary>
          private void ShowInkProperty(Color inkColor, double thickness, bool fitToCurve, bool ignorePressure)
          {
              PenColorPane.Visibility = Visibility.Visible;
              PenColorPane.IsEnabled = true;
              PenColorPicker.Visibility = Visibility.Visible;
              PenColorPicker.IsEnabled = true;
              PenColorPicker.SelectedColor = inkColor;
              SetAlphaRectColor(inkColor);
              PropertyPane3.Visibility = Visibility.Visible;
              PropertyPane3.IsEnabled = true;
              // The slider receives the colour's alpha while the picker keeps the full colour, so
              // the alpha handler stores back the same value the ink already has.
              SliderPenAlpha.Value = inkColor.A;
              PropertyPane4.Visibility = Visibility.Visible;
              PropertyPane4.IsEnabled = true;
              SliderPenWidth.Value = thickness;
              PropertyPane5.Visibility = Visibility.Visible;
              PropertyPane5.IsEnabled = true;
              CheckBoxFitToCurve.IsChecked = fitToCurve;
              CheckBoxPressure.IsChecked = !ignorePressure;
              PropertyPane6.Visibility = Visibility.Collapsed;
              PropertyPane7.Visibility = Visibility.Collapsed;
          }

          /// <summary>
          /// Shows the fill colour and alpha from Document.ShapeFillBrush. paneVisibility lets
          /// Mode30 keep the same values while hiding the colour panes. A missing or non-solid
          /// brush shows black with alpha 0.
          /// </summary>
          private void ShowFillProperty(Visibility paneVisibility)
          {
              PenColorPane.Visibility = paneVisibility;
              PenColorPane.IsEnabled = true;
              Color fillColor = Colors.Black;
              byte fillAlpha = 0;
              SolidColorBrush fillBrush = Document.ShapeFillBrush as SolidColorBrush;
              if (fillBrush != null)
              {
                  fillColor = Color.FromArgb(255, fillBrush.Color.R, fillBrush.Color.G, fillBrush.Color.B);
                  fillAlpha = fillBrush.Color.A;
              }
              PenColorPicker.Visibility = paneVisibility;
              PenColorPicker.IsEnabled = true;
              PenColorPicker.SelectedColor = fillColor;
              SetAlphaRectColor(fillColor);
              PropertyPane3.Visibility = paneVisibility;
              PropertyPane3.IsEnabled = true;
              SliderPenAlpha.Value = fillAlpha;
              PropertyPane4.Visibility = Visibility.Collapsed;
              PropertyPane5.Visibility = Visibility.Collapsed;
              PropertyPane6.Visibility = Visibility.Collapsed;
              PropertyPane7.Visibility = Visibility.Collapsed;
          }

          /// <summary>
          /// Paints RectAlpha1 as a horizontal gradient of the chosen colour, fully opaque on the
          /// left and fully transparent on the right. The colour's own alpha is ignored, so the
          /// strip always spans the full range.
          /// </summary>
          private void SetAlphaRectColor(Color c)
          {
              LinearGradientBrush linearBrush = new LinearGradientBrush();
              linearBrush.StartPoint = new System.Windows.Point(0, 0.5);
              linearBrush.EndPoint = new System.Windows.Point(1, .5);
              linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(c, 255), 0.0));
              linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(c, 0), 1.0));
              RectAlpha1.Fill = linearBrush;
          }

          /// <summary>
          /// Writes the chosen width back only in Mode50, the only mode that shows this list.
          /// </summary>
          private void LineThicknessCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
          {
              if (Document != null && Document.EditMode == SylaTra.DocEditMode.Mode50)
              {
                  Document.ShapeStrokeThickness = (double)LineThicknessCB.SelectedItem;
              }
          }

          /// <summary>
          /// Like the width list, the chosen dash pattern is written back only in Mode50. The
          /// selected DoubleCollection instance itself is stored in the document.
          /// </summary>
          private void LineStyleCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
          {
              if (Document != null && Document.EditMode == SylaTra.DocEditMode.Mode50)
              {
                  Document.ShapeStrokeDashArray = (System.Windows.Media.DoubleCollection)LineStyleCB.SelectedItem;
              }
          }

          /// <summary>
          /// Ink attributes are replaced, not changed in place. CreateWithNewThickness returns a
          /// copy with the new width, and the copy is assigned back to the document property. Every
          /// other mode ignores the slider.
          /// </summary>
          private void SliderPenWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
          {
              if (Document != null)
              {
                  double thickness = this.SliderPenWidth.Value;
                  switch (Document.EditMode)
                  {
                      case DocEditMode.Mode10:
                          Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewThickness(thickness);
                          break;
                      case DocEditMode.Mode11:
                          Document.InkPenAttri = Document.InkPenAttri.CreateWithNewThickness(thickness);
                          break;
                      case DocEditMode.Mode12:
                          Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewThickness(thickness);
                          break;
                      case DocEditMode.Mode13:
                          Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewThickness(thickness);
                          break;
                      default:
                          break;
                  }
              }
          }

          /// <summary>
          /// Applies the slider's alpha to whatever colour the current mode uses and keeps its red,
          /// green and blue. A pen colour (255, 0, 0, 255) with the slider at 64 becomes (64, 0, 0,
          /// 255). Shape fill and stroke without a solid brush start from black.
          /// </summary>
          private void SliderPenAlpha_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
          {
              if (Document != null)
              {
                  // The cast to byte drops the fraction, so 127.9 becomes 127.
                  byte alpha = (byte)SliderPenAlpha.Value;
                  switch (Document.EditMode)
                  {
                      // Mode14 takes no colour, so its case only ends the switch.
                      case SylaTra.DocEditMode.Mode14:
                          {
                              break;
                          }
                      case SylaTra.DocEditMode.Mode10:
                          {
                              Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(Document.InkPencilAttri.InkColor, alpha));
                              break;
                          }
                      case SylaTra.DocEditMode.Mode11:
                          {
                              Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(Document.InkPenAttri.InkColor, alpha));
                              break;
                          }
                      case SylaTra.DocEditMode.Mode12:
                          {
                              Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(Document.InkWritingBrushAttri.InkColor, alpha));
                              break;
                          }
                      case SylaTra.DocEditMode.Mode13:
                          {
                              Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(Document.InkHighlighterAttri.InkColor, alpha));
                              break;
                          }
                      // A new brush is built instead of editing the old one, and it is assigned
                      // back through the document property.
                      case SylaTra.DocEditMode.Mode15:
                          {
                              SolidColorBrush fillBrush = Document.ShapeFillBrush as SolidColorBrush;
                              if (fillBrush != null)
                              {
                                  Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(fillBrush.Color, alpha));
                              }
                              else
                              {
                                  Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(System.Windows.Media.Colors.Black, alpha));
                              }
                              break;
                          }
                      case SylaTra.DocEditMode.Mode50:
                          {
                              SolidColorBrush strokeBrush = Document.ShapeStrokeBrush as SolidColorBrush;
                              if (strokeBrush != null)
                              {
                                  Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(strokeBrush.Color, alpha));
                              }
                              else
                              {
                                  Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(System.Windows.Media.Colors.Black, alpha));
                              }
                              break;
                          }
                      case SylaTra.DocEditMode.Mode51:
                          {
                              // Recognised text keeps its colour in a single Color, so only the
                              // alpha byte is swapped.
                              Document.RecognitTextColor = GetColorOfNewA(Document.RecognitTextColor, alpha);
                              break;
                          }
                  }
              }
          }

          /// <summary>
          /// Returns col with its alpha replaced by a. (128, 255, 0, 0) with a = 40 gives (40, 255,
          /// 0, 0).
          /// </summary>
          private System.Windows.Media.Color GetColorOfNewA(System.Windows.Media.Color col, byte a)
          {
              return System.Windows.Media.Color.FromArgb(a, col.R, col.G, col.B);
          }

          /// <summary>
          /// Each ink tool keeps its own curve-fitting flag, so the box changes only the tool whose
          /// mode is active. Every other mode ignores it.
          /// </summary>
          private void CheckBoxFitToCurve_Checked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  switch (Document.EditMode)
                  {
                      case DocEditMode.Mode10:
                          Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewFitToCurve(true);
                          break;
                      case DocEditMode.Mode11:
                          Document.InkPenAttri = Document.InkPenAttri.CreateWithNewFitToCurve(true);
                          break;
                      case DocEditMode.Mode12:
                          Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewFitToCurve(true);
                          break;
                      case DocEditMode.Mode13:
                          Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewFitToCurve(true);
                          break;
                      default:
                          break;
                  }
              }
          }

          /// <summary>
          /// A checked box means pressure counts, so IgnorePressure is stored as false.
          /// </summary>
          private void CheckBoxPressure_Checked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  switch (Document.EditMode)
                  {
                      case DocEditMode.Mode10:
                          Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewIgnorePressure(false);
                          break;
                      case DocEditMode.Mode11:
                          Document.InkPenAttri = Document.InkPenAttri.CreateWithNewIgnorePressure(false);
                          break;
                      case DocEditMode.Mode12:
                          Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewIgnorePressure(false);
                          break;
                      case DocEditMode.Mode13:
                          Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewIgnorePressure(false);
                          break;
                      default:
                          break;
                  }
              }
          }

          /// <summary>
          /// Unchecking stores false for the active ink tool only, mirroring the Checked handler.
          /// </summary>
          private void CheckBoxFitToCurve_Unchecked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  switch (Document.EditMode)
                  {
                      case DocEditMode.Mode10:
                          Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewFitToCurve(false);
                          break;
                      case DocEditMode.Mode11:
                          Document.InkPenAttri = Document.InkPenAttri.CreateWithNewFitToCurve(false);
                          break;
                      case DocEditMode.Mode12:
                          Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewFitToCurve(false);
                          break;
                      case DocEditMode.Mode13:
                          Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewFitToCurve(false);
                          break;
                      default:
                          break;
                  }
              }
          }

          /// <summary>
          /// An unchecked pressure box means pressure is ignored, so IgnorePressure is stored as
          /// true.
          /// </summary>
          private void CheckBoxPressure_Unchecked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  switch (Document.EditMode)
                  {
                      case DocEditMode.Mode10:
                          Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewIgnorePressure(true);
                          break;
                      case DocEditMode.Mode11:
                          Document.InkPenAttri = Document.InkPenAttri.CreateWithNewIgnorePressure(true);
                          break;
                      case DocEditMode.Mode12:
                          Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewIgnorePressure(true);
                          break;
                      case DocEditMode.Mode13:
                          Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewIgnorePressure(true);
                          break;
                      default:
                          break;
                  }
              }
          }

          /// <summary>
          /// Shared handler for the three mode buttons. It reads which button is checked instead of
          /// looking at sender. Entering screen mode always adds a new screen-snapshot page after
          /// the active one and turns to it. Entering board mode adds a blank board page only when
          /// the active page is not already one. A document is created on first use.
          /// </summary>
          private void StatusRadioButton_Checked(object sender, RoutedEventArgs e)
          {
              if (MouseRadioButton.IsChecked == true)
              {
                  if (Status != STATUS_MOUSE)
                  {
                      Status = STATUS_MOUSE;
                  }
              }
              else if (ScreenRadioButton.IsChecked == true)
              {
                  if (Status != STATUS_SCREEN)
                  {
                      if (Document == null)
                      {
                          Document = new SylaTraDocument();
                      }
                      // The snapshot page is added before Status changes, so the screen layout
                      // finds a page that is not a board page and applies.
                      AddPage(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
                      Document.NextPage();
                      Status = STATUS_SCREEN;
                  }
              }
              else if (BoardRadioButton.IsChecked == true)
              {
                  if (Status != STATUS_BOARD)
                  {
                      if (Document == null)
                      {
                          Document = new SylaTraDocument();
                      }
                      if (Document.ActivePage == null || Document.ActivePage.Type != SylaTraPageType.BoardPage)
                      {
                          AddPage(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
                          Document.NextPage();
                      }
                      Status = STATUS_BOARD;
                  }
              }
              // Marking the event handled stops the Checked notice from bubbling further up the
              // element tree.
              e.Handled = true;
          }

          /// <summary>
          /// The last tool button handled by OperationBtnChecked.
          /// </summary>
          private Object PrevOperationRadioBtn = null;
          /// <summary>
          /// The tool that was in use when the eraser was chosen, so that MenuItemDeleteAll_Click
          /// can return to it.
          /// </summary>
          private Object BeforeRubberOperation = null;
          /// <summary>
          /// Maps each tool button to an EditMode. Without a document it returns before recording
          /// the sender, so the remembered tool stays unchanged.
          /// </summary>
          private void OperationBtnChecked(object sender, RoutedEventArgs e)
          {
              if (Document == null)
              {
                  return;
              }

              if (sender == EditBtn)
              {
                  Document.EditMode = DocEditMode.Mode0;
              }
              else if (sender == RubberBtn)
              {
                  // Choosing the eraser button applies again the size or mode last ticked in its
                  // menu. With no item ticked, EditMode is left unchanged.
                  if (MenuItemSRubber.IsChecked)
                  {
                      MenuItemSRubber_Click(sender, null);
                  }
                  else if (MenuItemMRubber.IsChecked)
                  {
                      MenuItemMRubber_Click(sender, null);
                  }
                  else if (MenuItemLRubber.IsChecked)
                  {
                      MenuItemLRubber_Click(sender, null);
                  }
                  else if (MenuItemORubber.IsChecked)
                  {
                      MenuItemORubber_Click(sender, null);
                  }
                  e.Handled = true;
                  // PrevOperationRadioBtn still holds the previous tool here, because it is only
                  // updated at the end of this method.
                  BeforeRubberOperation = PrevOperationRadioBtn;
              }
              else if (sender == MoveAllBtn)
              {
                  Document.EditMode = DocEditMode.Mode5;
              }
              else if (sender == PencilRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode10;
              }
              else if (sender == PenRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode11;
              }
              else if (sender == WritingBrushBtn)
              {
                  Document.EditMode = DocEditMode.Mode12;
              }
              else if (sender == HighlighterRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode13;
              }
              else if (sender == FillRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode15;
              }
              else if (sender == TextRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode30;
              }
              else if (sender == TextShiBieRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode51;
              }
              else if (sender == ShapeShiBieRadioBtn)
              {
                  Document.EditMode = DocEditMode.Mode50;
              }
              else if (sender == BtnShapeLine)
              {
                  Document.EditMode = DocEditMode.Mode201;
              }
              else if (sender == BtnShapeArrow)
              {
                  Document.EditMode = DocEditMode.Mode202;
              }
              else if (sender == BtnShapeArrow2)
              {
                  Document.EditMode = DocEditMode.Mode203;
              }
              else if (sender == BtnShapeCircle)
              {
                  Document.EditMode = DocEditMode.Mode210;
              }
              else if (sender == BtnShapeEllipse)
              {
                  Document.EditMode = DocEditMode.Mode211;
              }
              else if (sender == BtnShapeTriangle)
              {
                  Document.EditMode = DocEditMode.Mode230;
              }
              else if (sender == BtnShapeTriangle1)
              {
                  Document.EditMode = DocEditMode.Mode231;
              }
              else if (sender == BtnShapeTriangle2)
              {
                  Document.EditMode = DocEditMode.Mode232;
              }
              else if (sender == BtnShapeSquare)
              {
                  Document.EditMode = DocEditMode.Mode240;
              }
              else if (sender == BtnShapeRectangle)
              {
                  Document.EditMode = DocEditMode.Mode241;
              }
              else if (sender == BtnShapeRhombus)
              {
                  Document.EditMode = DocEditMode.Mode242;
              }
              else if (sender == BtnShapeParallelogram)
              {
                  Document.EditMode = DocEditMode.Mode243;
              }
              else if (sender == BtnShapeTrapezium1)
              {
                  Document.EditMode = DocEditMode.Mode244;
              }
              else if (sender == BtnShapeTrapezium2)
              {
                  Document.EditMode = DocEditMode.Mode245;
              }
              else if (sender == BtnShapeZ5B)
              {
                  Document.EditMode = DocEditMode.Mode246;
              }
              else if (sender == BtnShapeZ6B)
              {
                  Document.EditMode = DocEditMode.Mode247;
              }
              else if (sender == BtnShapePolygon)
              {
                  Document.EditMode = DocEditMode.Mode299;
              }
              PrevOperationRadioBtn = sender;
          }

          /// <summary>
          /// Swatch buttons carry their colour as a solid Background. The swatch replaces red,
          /// green and blue of the current mode's colour and keeps its alpha, so a pencil at alpha
          /// 128 clicked on a red swatch becomes red at 128. A button without a solid background
          /// only marks the event handled.
          /// </summary>
          private void ColBtn_Click(object sender, RoutedEventArgs e)
          {
              SolidColorBrush br = null;
              System.Windows.Controls.Button btn = sender as System.Windows.Controls.Button;
              if (btn != null)
              {
                  br = btn.Background as SolidColorBrush;
              }
              if (br != null)
              {
                  // The picker is updated first so it shows the swatch, whether or not a document
                  // exists.
                  PenColorPicker.SelectedColor = br.Color;
                  if (Document != null)
                  {
                      System.Windows.Media.Color color = br.Color;
                      switch (Document.EditMode)
                      {
                          case SylaTra.DocEditMode.Mode14:
                              {
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode10:
                              {
                                  Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPencilAttri.InkColor.A));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode11:
                              {
                                  Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPenAttri.InkColor.A));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode12:
                              {
                                  Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkWritingBrushAttri.InkColor.A));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode13:
                              {
                                  Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkHighlighterAttri.InkColor.A));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode15:
                              {
                                  // With no solid brush yet, a swatch gives a fully opaque fill or
                                  // stroke.
                                  byte fillAlpha = 255;
                                  if (Document.ShapeFillBrush is SolidColorBrush)
                                  {
                                      fillAlpha = ((SolidColorBrush)Document.ShapeFillBrush).Color.A;
                                  }
                                  Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(color, fillAlpha));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode50:
                              {
                                  byte strokeAlpha = 255;
                                  if (Document.ShapeStrokeBrush is SolidColorBrush)
                                  {
                                      strokeAlpha = ((SolidColorBrush)Document.ShapeStrokeBrush).Color.A;
                                  }
                                  Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(color, strokeAlpha));
                                  break;
                              }
                          case SylaTra.DocEditMode.Mode51:
                              {
                                  Document.RecognitTextColor = GetColorOfNewA(color, Document.RecognitTextColor.A);
                                  break;
                              }
                      }

                  }
                  // Same gradient as SetAlphaRectColor, drawn even when there is no document.
                  LinearGradientBrush linearBrush = new LinearGradientBrush();
                  linearBrush.StartPoint = new System.Windows.Point(0, 0.5);
                  linearBrush.EndPoint = new System.Windows.Point(1, .5);
                  linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(br.Color, 255), 0.0));
                  linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(br.Color, 0), 1.0));
                  RectAlpha1.Fill = linearBrush;
              }
              e.Handled = true;
          }

          /// <summary>
          /// Uses the same per-mode rule as ColBtn_Click but takes the picker's colour. The
          /// picker's alpha is replaced by the stored alpha, so transparency is edited only with
          /// the slider. With no document, nothing changes, not even the gradient.
          /// </summary>
          private void ColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
          {
              if (Document != null)
              {
                  System.Windows.Media.Color color = this.PenColorPicker.SelectedColor;

                  switch (Document.EditMode)
                  {
                      case SylaTra.DocEditMode.Mode10:
                            {
                                Document.InkPencilAttri = Document.InkPencilAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPencilAttri.InkColor.A));
                                break;
                             }
                      case SylaTra.DocEditMode.Mode11:
                            {
                                Document.InkPenAttri = Document.InkPenAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkPenAttri.InkColor.A));
                                break;
                            }
                      case SylaTra.DocEditMode.Mode12:
                            {
                                Document.InkWritingBrushAttri = Document.InkWritingBrushAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkWritingBrushAttri.InkColor.A));
                                break;
                            }
                      case SylaTra.DocEditMode.Mode13:
                            {
                                Document.InkHighlighterAttri = Document.InkHighlighterAttri.CreateWithNewColor(GetColorOfNewA(color, Document.InkHighlighterAttri.InkColor.A));
                                break;
                            }
                      case SylaTra.DocEditMode.Mode15:
                            {
                                byte fillAlpha = 255;
                                if (Document.ShapeFillBrush is SolidColorBrush)
                                {
                                    fillAlpha = ((SolidColorBrush)Document.ShapeFillBrush).Color.A;
                                }
                                Document.ShapeFillBrush = new SolidColorBrush(GetColorOfNewA(color, fillAlpha));
                                break;
                            }
                      case SylaTra.DocEditMode.Mode50:
                            {
                                byte strokeAlpha = 255;
                                if (Document.ShapeStrokeBrush is SolidColorBrush)
                                {
                                    strokeAlpha = ((SolidColorBrush)Document.ShapeStrokeBrush).Color.A;
                                }
                                Document.ShapeStrokeBrush = new SolidColorBrush(GetColorOfNewA(color, strokeAlpha));
                                break;
                            }
                      case SylaTra.DocEditMode.Mode51:
                            {
                                Document.RecognitTextColor = GetColorOfNewA(color, Document.RecognitTextColor.A);
                                break;
                            }
                      case SylaTra.DocEditMode.Mode14:
                            {
                                break;
                            }

                  }
                  LinearGradientBrush linearBrush = new LinearGradientBrush();
                  linearBrush.StartPoint = new System.Windows.Point(0, 0.5);
                  linearBrush.EndPoint = new System.Windows.Point(1, .5);
                  linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(color, 255), 0.0));
                  linearBrush.GradientStops.Add(new GradientStop(GetColorOfNewA(color, 0), 1.0));
                  RectAlpha1.Fill = linearBrush;
              }
          }


          private void CloseBtn_Click(object sender, RoutedEventArgs e)
          {
              Close();
          }

          /// <summary>
          /// Builds a new FontFamily from the item's text. With nothing selected, it falls back to
          /// the WPF composite family "Global User Interface".
          /// </summary>
          private void TextFontCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
          {
              if (Document != null)
              {
                  FontFamilyListItem item = this.TextFontCB.SelectedItem as FontFamilyListItem;
                  if (item != null)
                  {
                      Document.RecognitTextFont = new System.Windows.Media.FontFamily(item.ToString());
                  }
                  else
                  {
                      Document.RecognitTextFont = new System.Windows.Media.FontFamily("Global User Interface");
                  }
              }
          }

          /// <summary>
          /// Stores the selected size, or 40 when no list item is selected.
          /// </summary>
          private void TextSizeCB_SelectionChanged(object sender, SelectionChangedEventArgs e)
          {
              if (Document != null)
              {
                  FontSizeListItem item = this.TextSizeCB.SelectedItem as FontSizeListItem;
                  if (item != null)
                  {
                      Document.RecognitTextSize = item.Value();
                  }
                  else
                  {
                      Document.RecognitTextSize = 40;
                  }
              }
          }

          /// <summary>
          /// Enter is swallowed while a document exists, so it does not reach the combo box.
          /// </summary>
          private void TextSizeCB_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
          {
              if (e.Key == System.Windows.Input.Key.Enter && Document != null)
              {
                  e.Handled = true;
              }
          }

          /// <summary>
          /// Undoes an insertion that leaves text which is not a valid number. Typing "a" after
          /// "12" gives "12a", so the one character at offset 2 is removed and the caret is put
          /// back at 2. Deletions are never undone, and only the first change in the event is
          /// checked.
          /// </summary>
          private void PART_EditableTextBox_TextChanged(object sender, TextChangedEventArgs e)
          {
              System.Windows.Controls.TextBox txt = sender as System.Windows.Controls.TextBox;
              TextChange[] changes = new TextChange[e.Changes.Count];
              e.Changes.CopyTo(changes, 0);

              int offset = changes[0].Offset;
              if (changes[0].AddedLength > 0)
              {
                  // user is inserting new chars to text box
                  double value = 0;
                  if (!double.TryParse(txt.Text, out value))
                  {
                      // Reassigning Text raises this handler again. The remaining text is what
                      // stood before the insertion, so the chain ends there.
                      txt.Text = txt.Text.Remove(offset, changes[0].AddedLength);
                      txt.Select(offset, 0);
                  }
              }
          }

          /// <summary>
          /// Lets through only digit keys, top-row without Shift or from the numeric keypad, and
          /// only while the text is shorter than three characters. Every other key is marked
          /// handled. With "72" in the box a third digit is allowed, but with "100" none is.
          /// </summary>
          private void PART_EditableTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
          {
              System.Windows.Controls.TextBox txt = sender as System.Windows.Controls.TextBox;
              if ((e.Key>=Key.D0 && e.Key<=Key.D9)&& e.KeyboardDevice.Modifiers != ModifierKeys.Shift && txt.Text.Length < 3)
              {
                  e.Handled = false;

              }
              else if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) && txt.Text.Length < 3)
              {
                  e.Handled = false;
              }
              else
              {
                  e.Handled = true;
              }
          }

          /// <summary>
          /// The bold, italic and underline toggles write straight into the document's
          /// recognised-text settings whenever a document exists.
          /// </summary>
          private void TextBoldTBtn_Checked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextBold = true;
              }
          }

          private void TextBoldTBtn_Unchecked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextBold = false;
              }
          }

          private void TextItalicTBtn_Unchecked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextItalic = false;
              }
          }

          private void TextItalicTBtn_Checked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextItalic = true;
              }
          }

          private void TextUdLnTBtn_Checked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextUnderline = true;
              }
          }

          private void TextUdLnTBtn_Unchecked(object sender, RoutedEventArgs e)
          {
              if (Document != null)
              {
                  Document.RecognitTextUnderline = false;
              }
          }

          /// <summary>
          /// The minimize button swaps to the floating window through IsMinimize.
          /// </summary>
          private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
          {
              IsMinimize = true;
          }

          private void MenuBtn_Click(object sender, RoutedEventArgs e)
          {
              SysMenu.IsOpen = true;
          }

          /// <summary>
          /// Entering preview sets Status only when it changes, so preview is not applied twice.
          /// </summary>
          private void OnPreview(object sender, RoutedEventArgs e)
          {
              if (Status != STATUS_PREVIEW)
              {
                  Status = STATUS_PREVIEW;
              }
          }

          /// <summary>
          /// Leaving preview restores the layout that fits the active page's type. Without a
          /// document or active page, the window stays in preview.
          /// </summary>
          private void OnUnPreview(object sender, RoutedEventArgs e)
          {
              if (Status == STATUS_PREVIEW && Document != null && Document.ActivePage != null)
              {
                  if (Document.ActivePage.Type == SylaTraPageType.BoardPage)
                  {
                      Status = STATUS_BOARD;
                  }
                  else
                  {
                      Status = STATUS_SCREEN;
                  }
              }
          }

          private void PrevPageBtn_Click(object sender, RoutedEventArgs e)
          {
              Document.PrevPage();
          }

          private void NextPageBtn_Click(object sender, RoutedEventArgs e)
          {
              Document.NextPage();
          }

          /// <summary>
          /// Loads the chosen image and adds it centred on the active page. With a 1600 by 900 page
          /// and a 400 by 300 image, the top-left corner is at (600, 300). The bitmap's Width and
          /// Height are in WPF device-independent units. Any failure, such as an unreadable file or
          /// no active page, is swallowed and nothing is added.
          /// </summary>
          private void ImgBtnClicked(object sender, RoutedEventArgs e)
          {
              try
              {
                  String path = SelectFile(ImgFileFilter);
                  if (path == null) return;

                  BitmapImage bitmap = new BitmapImage();
                  bitmap.BeginInit();
                  bitmap.UriSource = new Uri(path, UriKind.RelativeOrAbsolute);
                  bitmap.EndInit();

                  double pageWidth = DocWindow.PageWidth();
                  double pageHeight = DocWindow.PageHeight();
                  double wantWid = pageWidth * 0.5;
                  double wantHei = pageHeight * 0.5;

                  double imageWid = bitmap.Width;
                  double imageHei = bitmap.Height;
                  double imageX = wantWid - imageWid * 0.5;
                  double imageY = wantHei - imageHei * 0.5;
                  LSPageObjectImage pageObject = new LSPageObjectImage(bitmap, imageX, imageY, imageWid, imageHei);
                  Document.ActivePage.AddObj(pageObject);
              }
              catch (Exception)
              {
              }
          }

          /// <summary>
          /// Audio is placed as a 250 by 50 box centred on the page, with false as the last
          /// LSPageObjectMedia argument. VideoBtnClicked uses 400 by 300 and true.
          /// </summary>
          private void AudioBtnClicked(object sender, RoutedEventArgs e)
          {
              try
              {
                  String path = SelectFile(AudioFileFilter);
                  if (path == null) return;

                  double pageWidth = DocWindow.PageWidth();
                  double pageHeight = DocWindow.PageHeight();
                  double wantWid = pageWidth * 0.5;
                  double wantHei = pageHeight * 0.5;

                  double imageWid = 250;
                  double imageHei = 50;
                  double imageX = wantWid - imageWid * 0.5;
                  double imageY = wantHei - imageHei * 0.5;
                  LSPageObjectMedia pageObject = new LSPageObjectMedia(path, imageX, imageY, imageWid, imageHei, false);
                  Document.ActivePage.AddObj(pageObject);
              }
              catch (Exception)
              {
              }
          }

          private void VideoBtnClicked(object sender, RoutedEventArgs e)
          {
              try
              {
                  String path = SelectFile(VideoFileFilter);
                  if (path == null) return;

                  double pageWidth = DocWindow.PageWidth();
                  double pageHeight = DocWindow.PageHeight();
                  double wantWid = pageWidth * 0.5;
                  double wantHei = pageHeight * 0.5;

                  double imageWid = 400;
                  double imageHei = 300;
                  double imageX = wantWid - imageWid * 0.5;
                  double imageY = wantHei - imageHei * 0.5;
                  LSPageObjectMedia pageObject = new LSPageObjectMedia(path, imageX, imageY, imageWid, imageHei, true);

                  Document.ActivePage.AddObj(pageObject);
              }
              catch (Exception)
              {
              }
          }

          /// <summary>
          /// Flash files get the same 400 by 300 centred box as video. Failures are swallowed in
          /// the same way.
          /// </summary>
          private void FlashBtnClicked(object sender, RoutedEventArgs e)
          {
              try
              {
                  String path = SelectFile(FlashFileFilter);
                  if (path == null) return;

                  double pageWidth = DocWindow.PageWidth();
                  double pageHeight = DocWindow.PageHeight();
                  double wantWid = pageWidth * 0.5;
                  double wantHei = pageHeight * 0.5;

                  double imageWid = 400;
                  double imageHei = 300;
                  double imageX = wantWid - imageWid * 0.5;
                  double imageY = wantHei - imageHei * 0.5;
                  LSPageObjectFlash pageObject = new LSPageObjectFlash(path, imageX, imageY, imageWid, imageHei);

                  Document.ActivePage.AddObj(pageObject);
              }
              catch (Exception)
              {
              }
          }

          OpenFileDialog SelectFileDlg = null;
          /// <summary>
          /// Returns the chosen path, or null when the dialog is cancelled. The dialog is created
          /// once, so its starting folder is set only on the first call. FileName is cleared each
          /// time so an earlier pick is not offered again, and the filter is replaced for the media
          /// type asked for.
          /// </summary>
          private String SelectFile(String filter)
          {
              if (SelectFileDlg == null)
              {
                  String myDocPath;
                  try
                  {
                      myDocPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                  }
                  catch (Exception)
                  {
                      myDocPath = "";
                  }

                  SelectFileDlg = new OpenFileDialog();
                  SelectFileDlg.InitialDirectory = myDocPath;
                  SelectFileDlg.FilterIndex = 1;
                  SelectFileDlg.RestoreDirectory = false;
                  SelectFileDlg.Title = "选择文件";
              }
              SelectFileDlg.FileName = null;
              SelectFileDlg.Filter = filter;
              if (SelectFileDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
              {
                  return null;
              }

              try
              {
                  return SelectFileDlg.FileName;
              }
              catch (Exception)
              {
                  return null;
              }
          }

          /// <summary>
          /// Undoes on the active page and then calls CancelEditObject on the document window.
          /// Nothing happens when there is no active page. Redo follows the same steps.
          /// </summary>
          private void UndoBtn_Click(object sender, RoutedEventArgs e)
          {
              if (Document.ActivePage != null)
              {
                  Document.ActivePage.Undo();
                  if (DocWindow != null)
                  {
                      DocWindow.CancelEditObject();
                  }
              }
          }

          private void RedoBtn_Click(object sender, RoutedEventArgs e)
          {
              if (Document.ActivePage != null)
              {
                  Document.ActivePage.Redo();
                  if (DocWindow != null)
                  {
                      DocWindow.CancelEditObject();
                  }
              }
          }

          /// <summary>
          /// Opens the eraser's context menu under the button. Marking the event handled keeps the
          /// click from going further.
          /// </summary>
          private void RubberBtn_Click(object sender, RoutedEventArgs e)
          {
              this.RubberBtn.ContextMenu.PlacementTarget = this.RubberBtn;
              this.RubberBtn.ContextMenu.IsOpen = true;
              e.Handled = true;
          }

          /// <summary>
          /// Small eraser: a 15-unit square stroke eraser in Mode1. The medium and large items use
          /// 30 and 60. After any of the four menu handlers runs, exactly one item is ticked, and
          /// OperationBtnChecked reads that tick to reapply the last choice.
          /// </summary>
          private void MenuItemSRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
              Document.InkEraserSize = 15;
              Document.InkEraserShape = InkEraserShapes.Rect;
              Document.EditMode = SylaTra.DocEditMode.Mode1;
              MenuItemSRubber.IsChecked = true;
              MenuItemMRubber.IsChecked = false;
              MenuItemLRubber.IsChecked = false;
              MenuItemORubber.IsChecked = false;
          }

          /// <summary>
          /// The Click handlers call the mouse-down versions with null arguments, which those
          /// methods never read.
          /// </summary>
          private void MenuItemSRubber_Click(object sender, RoutedEventArgs e)
          {
              MenuItemSRubber_PreviewMouseLeftButtonDown(sender, null);
          }

          private void MenuItemMRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
              Document.InkEraserSize = 30;
              Document.InkEraserShape = InkEraserShapes.Rect;
              Document.EditMode = SylaTra.DocEditMode.Mode1;

              MenuItemSRubber.IsChecked = false;
              MenuItemMRubber.IsChecked = true;
              MenuItemLRubber.IsChecked = false;
              MenuItemORubber.IsChecked = false;
          }

          private void MenuItemMRubber_Click(object sender, RoutedEventArgs e)
          {
              MenuItemMRubber_PreviewMouseLeftButtonDown(sender, null);
          }

          private void MenuItemLRubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
              Document.InkEraserSize = 60;
              Document.InkEraserShape = InkEraserShapes.Rect;
              Document.EditMode = SylaTra.DocEditMode.Mode1;

              MenuItemSRubber.IsChecked = false;
              MenuItemMRubber.IsChecked = false;
              MenuItemLRubber.IsChecked = true;
              MenuItemORubber.IsChecked = false;

          }

          private void MenuItemLRubber_Click(object sender, RoutedEventArgs e)
          {
              MenuItemLRubber_PreviewMouseLeftButtonDown(sender, null);
          }

          /// <summary>
          /// This item selects Mode4 and sets no eraser size. The other three share Mode1 and
          /// differ only by size.
          /// </summary>
          private void MenuItemORubber_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
              Document.EditMode = SylaTra.DocEditMode.Mode4;

              MenuItemSRubber.IsChecked = false;
              MenuItemMRubber.IsChecked = false;
              MenuItemLRubber.IsChecked = false;
              MenuItemORubber.IsChecked = true;
          }

          private void MenuItemORubber_Click(object sender, RoutedEventArgs e)
          {
              MenuItemORubber_PreviewMouseLeftButtonDown(sender, null);
          }

          /// <summary>
          /// Clears the whole active page and then returns to the tool that was in use before the
          /// eraser by checking its radio button again. If that tool is not a radio button or was
          /// never recorded, the eraser stays selected.
          /// </summary>
          private void MenuItemDeleteAll_Click(object sender, RoutedEventArgs e)
          {
              if (Document.ActivePage != null)
              {
                  Document.ActivePage.Clear();
                  var beforeRadioBtn = BeforeRubberOperation as System.Windows.Controls.RadioButton;
                  if (beforeRadioBtn != null)
                  {
                      beforeRadioBtn.IsChecked = true;
                  }

              }
          }

          private void MenuItemRubberCancel_Click(object sender, RoutedEventArgs e)
          {

          }

          private void RectBanShua_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
          }

          private void RectYouQiTong_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
          {
          }

          private void ComboBoxPenType_SelectionChanged(object sender, SelectionChangedEventArgs e)
          {

          }

          /// <summary>
          /// Steps by 0.05 below 100% and by 0.1 from there on, so starting at 0.9 the scale goes
          /// to about 0.95, then 1.0, then 1.1. The zoom-in button is disabled once Scale reaches
          /// SylaTraPage.MaxZoom, and zoom-out is re-enabled after every step.
          /// </summary>
          private void MenuItemZoomIn_Click(object sender, RoutedEventArgs e)
          {
              if (Document.ActivePage.Scale < 1)
              {
                  Document.ActivePage.Scale += 0.05;
              }
              else
              {
                  Document.ActivePage.Scale += 0.1;
              }
              if (Document.ActivePage.Scale >= SylaTraPage.MaxZoom)
              {
                  ZoomInBtn.IsEnabled = false;
              }
              ZoomOutBtn.IsEnabled = true;
          }

          /// <summary>
          /// Mirrors zoom in, with 0.1 steps above 100% and 0.05 steps at or below it. 1.1 goes to
          /// 1.0 and then to 0.95, and zoom-out is disabled at SylaTraPage.MinZoom.
          /// </summary>
          private void MenuItemZoomOut_Click(object sender, RoutedEventArgs e)
          {
              if (Document.ActivePage.Scale > 1)
              {
                  Document.ActivePage.Scale -= 0.1;
              }
              else
              {
                  Document.ActivePage.Scale -= 0.05;
              }
              if (Document.ActivePage.Scale <= SylaTraPage.MinZoom)
              {
                  ZoomOutBtn.IsEnabled = false;
              }
              ZoomInBtn.IsEnabled = true;
          }

          /// <summary>
          /// The zoom popup follows keyboard focus: it opens when the button gains focus and closes
          /// when the button loses it.
          /// </summary>
          private void ZoomPageBtn_GotFocus(object sender, RoutedEventArgs e)
          {
              ZoomPopup.IsOpen = true;
          }

          private void ZoomPageBtn_LostFocus(object sender, RoutedEventArgs e)
          {
              ZoomPopup.IsOpen = false;
          }

          /// <summary>
          /// Opens the document menu as a drop-down under the button and stops the click there.
          /// </summary>
          private void DocumentBtn_Click(object sender, RoutedEventArgs e)
          {
              DocumentBtn.ContextMenu.PlacementTarget = DocumentBtn;
              DocumentBtn.ContextMenu.IsOpen = true;
              e.Handled = true;
          }

          private void NewPageBtn_Click(object sender, RoutedEventArgs e)
          {
              NewPageBtn.ContextMenu.PlacementTarget = NewPageBtn;
              NewPageBtn.ContextMenu.IsOpen = true;
              e.Handled = true;
          }

          /// <summary>
          /// Adds a screen-snapshot page after the active one and turns to it.
          /// </summary>
          private void MenuItemScreenBoard_Click(object sender, RoutedEventArgs e)
          {
              AddPage(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
              Document.NextPage();
          }

          private void MenuItemXPS_Click(object sender, RoutedEventArgs e)
          {
          }

          /// <summary>
          /// Adds a blank board page after the active one and turns to it.
          /// </summary>
          private void MenuItemEmptyBoard_Click(object sender, RoutedEventArgs e)
          {
              AddPage(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
              Document.NextPage();
          }

          private void MenuItemDelCurrentPage_Click(object sender, RoutedEventArgs e)
          {
              Document.RemoveActivePage();
          }

          /// <summary>
          /// Inserts a new page of the given type at index. The index is clamped to the page count,
          /// so a too-large index appends: with 3 pages, index 5 becomes 3. A note page holds a
          /// snapshot of the screen taken while the palette windows are hidden. param is not read,
          /// and nothing happens without a document.
          /// </summary>
          private void AddPage(SylaTraPageType type, int index, object param)
          {
              if (Document == null)
              {
                  return;
              }
              if (index > Document.PageCount)
              {
                  index = Document.PageCount;
              }

              switch (type)
              {
                  case SylaTraPageType.BoardPage:
                  {
                      SylaTraPage page = new SylaTraPage();
                      page.SetToBoardPage();

                      Document.InsertPage(index, page);
                      break;
                  }
                  case SylaTraPageType.NotePage:
                  {
                      // IsMinimize = true hides this window, and the document window outside mouse
                      // mode, but shows the floating window. That window is hidden as well before
                      // the capture, and setting IsMinimize back restores the others.
                      IsMinimize = true;
                      SylaTraFloatWindow.GetInstance().Hide();
                      BitmapSource bitmapSource = BitmapHelper.ToBitmapSource(BitmapHelper.GetScreenSnapshot());
                      IsMinimize = false;

                      SylaTraPage page = new SylaTraPage();
                      page.SetToNotePage(bitmapSource);
                      Document.InsertPage(index, page);
                      break;
                  }
              }
          }



        
            #endregion

        
            #region 窗体移动代码
            /// <summary>
            /// Dragging on MinBorder uses WPF's own DragMove. The main border uses the manual drag
            /// below so that it can notice the screen edges.
            /// </summary>
            private void MinBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                DragMove();
            }

            /// <summary>
            /// Window position and cursor position captured at mouse-down. Every move places the
            /// window at the start position plus the total cursor travel.
            /// </summary>
            private double windowLeft = -1;
            private double windowTop = -1;
            LSTool.ScreenPoint dragStartPoint;
            private bool isDragging = false;
            /// <summary>
            /// Starts a manual drag with the left button. It remembers the window and cursor
            /// positions and captures the mouse on border, so moves keep arriving when the cursor
            /// leaves the window. Focusing border first takes keyboard focus from any focused
            /// button, which lets focus-based popups such as the zoom popup close.
            /// </summary>
            private void Main_OnMouseDown(object sender, MouseButtonEventArgs e)
            {
                Keyboard.Focus(border);
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Pressed)
                {
                    windowLeft = Left;
                    windowTop = Top;
                    dragStartPoint = new LSTool.ScreenPoint();
                    LSTool.GetCursorPos(out dragStartPoint);

                    isDragging = true;
                    Mouse.Capture(border);
                }
            }

            /// <summary>
            /// Releasing the left button ends the drag and frees the mouse capture.
            /// </summary>
            private void Main_OnMouseUp(object sender, MouseButtonEventArgs e)
            {
                if (e.ChangedButton == MouseButton.Left && e.ButtonState == MouseButtonState.Released)
                {
                    isDragging = false;
                    Mouse.Capture(null);
                }
            }

            /// <summary>
            /// Moves the window by the cursor travel since mouse-down. A window at (500, 200) with
            /// the cursor going from (520, 210) to (600, 260) ends up at (580, 250). Reaching
            /// within 2 pixels of any edge of the primary screen minimizes to the floating window
            /// at the cursor instead.
            /// </summary>
            private void Main_OnMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed && isDragging)
                {
                    LSTool.ScreenPoint screenPoint = new LSTool.ScreenPoint();
                    LSTool.GetCursorPos(out screenPoint);
                    if (screenPoint.X <= 2 || screenPoint.Y <= 2 || screenPoint.X >= (SystemParameters.PrimaryScreenWidth - 2) || screenPoint.Y >= (SystemParameters.PrimaryScreenHeight - 2))
                    {
                        IsMinimize = true;
                        SylaTraFloatWindow.GetInstance().SetLocation(screenPoint.X, screenPoint.Y);
                        return;
                    }

                    double x = windowLeft + screenPoint.X - dragStartPoint.X;
                    double y = windowTop + screenPoint.Y - dragStartPoint.Y;
                    Left = x;
                    Top = y;
                }
            }


            /// <summary>
            /// Snaps a position to the edges of the primary screen. Within 10 pixels of the left or
            /// top edge it moves to -8, and past the right or bottom limit it is pinned 8 pixels
            /// beyond that edge. With a 1920-pixel-wide screen and a 100-pixel-wide window, x =
            /// 1815 exceeds 1810 and becomes 1828. Positions in between are kept.
            /// </summary>
            private void SetLocation(double x, double y)
            {
                if (x < 10)
                {
                    x = -8;
                }
                else if (x > SystemParameters.PrimaryScreenWidth - this.ActualWidth - 10)
                {
                    x = SystemParameters.PrimaryScreenWidth - this.ActualWidth + 8;
                }
                if (y < 10)
                {
                    y = -8;
                }
                else if (y > SystemParameters.PrimaryScreenHeight - this.ActualHeight - 10)
                {
                    y = SystemParameters.PrimaryScreenHeight - this.ActualHeight + 8;
                }
                this.Left = x;
                this.Top = y;
            }
            #endregion
        
            #region 文档操作
            /// <summary>
            /// Wait window of a running Office import. Closing it sets CancelImportDoc, which the
            /// import thread checks after conversion to drop the result.
            /// </summary>
            WaitWindow ImportWindow = null;
            bool CancelImportDoc = false;

            /// <summary>
            /// Path of the file the document was opened from or last saved to. It is null for a new
            /// document, which sends SaveDocument to Save As.
            /// </summary>
            private String _docFilePath;

            /// <summary>
            /// Returns false only when the requested save fails. Cancelling the question or the
            /// Save As dialog returns true and keeps the current document, so no failure message
            /// appears. The new document gets one first page to match the mode, a screen snapshot
            /// in screen mode and a blank board otherwise, and is marked unsaved.
            /// </summary>
            private bool NewDocument()
            {
                if (Document != null && !IsSaved && !Document.IsEmpty)
                {
                    MessageBoxResult result = MessageBox.Show("是否保存当前文档？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        if (!SaveDocument())
                            return false;
                        // A cancelled Save As dialog keeps the current document.
                        if (!IsSaved)
                            return true;
                    }
                }

                Document = new SylaTraDocument();
                _docFilePath = null;
                // In preview or mouse mode the first page is a board page, so only screen mode
                // starts from a snapshot.
                if (Status == STATUS_SCREEN)
                {
                    AddPage(SylaTraPageType.NotePage, Document.IndexOfActivePage() + 1, null);
                    Document.NextPage();
                }
                else
                {
                    AddPage(SylaTraPageType.BoardPage, Document.IndexOfActivePage() + 1, null);
                    Document.NextPage();
                }

                IsSaved = false;
                return true;
            }

            /// <summary>
            /// Asks the same save question as NewDocument, then lets the user choose a file. The
            /// first filter loads a whiteboard file into a new SylaTraDocument and marks it saved.
            /// The other filters hand the file to the shell with Process.Start, which opens it in
            /// its registered program and leaves the current document in place. Returns false only
            /// when saving or opening fails.
            /// </summary>
            private bool OpenDocument()
            {
                if (!IsSaved && !Document.IsEmpty)
                {
                    MessageBoxResult result = MessageBox.Show("打开新文档前，是否保存当前文档？", "提示", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        if (!SaveDocument())
                            return false;
                        // A cancelled Save As dialog keeps the current document.
                        if (!IsSaved)
                            return true;
                    }
                }

                AppConfig pref = AppConfig.GetInstance();
                String docPath = pref.GetOption(OptionEnum.DocPath);

                System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
                openDlg.InitialDirectory = docPath;
                openDlg.Filter = "白板文件 (*.lsn)|*.lsn|" +
                    "PowerPoint文稿 (*.ppt;*.pptx;*.pot;*.pps)|*.ppt;*.pptx;*.pot|Word文档 (*.doc;*.docx;*.dot)|*.doc;*.docx;*.dot;";
                openDlg.FilterIndex = 1;
                openDlg.RestoreDirectory = true;
                if (openDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return true;
                }
                else
                {

                    // FilterIndex after the dialog is the filter the user left selected, so the
                    // loader is chosen by filter, not by the file's extension.
                    if (openDlg.FilterIndex == 1)
                    {
                        try
                        {
                            // The stream is closed as soon as the document has been built from it.
                            using (Stream file = openDlg.OpenFile())
                            {
                                Document = new SylaTraDocument(file);
                            }
                            _docFilePath = openDlg.FileName;
                            IsSaved = true;
                            return true;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        try
                        {
                            Process.Start(openDlg.FileName);
                            return true;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                }
            }

            /// <summary>
            /// Writes the document back to _docFilePath, or asks for a path through SaveAsDocument
            /// when there is none. A document with no pages, or one with no unsaved changes, counts
            /// as success without writing.
            /// </summary>
            private bool SaveDocument()
            {
                if (Document == null || Document.PageCount <= 0)
                {
                    return true;
                }
                if (IsSaved)
                {
                    return true;
                }

                if (_docFilePath != null)
                {
                    try
                    {
                        // The old file is deleted first because File.OpenWrite does not truncate.
                        // Writing a shorter document over a longer file would otherwise leave the
                        // old tail bytes at the end.
                        File.Delete(_docFilePath);
                        using (Stream file = File.OpenWrite(_docFilePath))
                        {
                            // A false result from the document's own writer is reported as
                            // failure, and IsSaved stays false.
                            if (!Document.SaveDocument(file))
                                return false;
                        }
                        IsSaved = true;
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return SaveAsDocument();
            }

            /// <summary>
            /// Always asks for a path, even when the document already has one. It writes through
            /// the dialog's stream and keeps the chosen path for later saves.
            /// </summary>
            private bool SaveAsDocument()
            {
                if (Document == null || Document.PageCount <= 0)
                {
                    // 文档为空，不存。
                    return true;
                }

                AppConfig pref = AppConfig.GetInstance();
                String docPath = pref.GetOption(OptionEnum.DocPath);

                System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
                saveDlg.InitialDirectory = docPath;
                saveDlg.FileName = "未命名";
                saveDlg.AddExtension = true;
                saveDlg.Filter = "SylaTra Files (*.lsn)|*.lsn|All files (*.*)|*.*";
                saveDlg.FilterIndex = 1;
                saveDlg.RestoreDirectory = true;
                saveDlg.AddExtension = true;
                // A cancelled dialog returns true, so no failure message appears. IsSaved stays
                // false, and callers about to close or replace the document check it.
                if (saveDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return true;
                }

                try
                {
                    using (Stream file = saveDlg.OpenFile())
                    {
                        if (!Document.SaveDocument(file))
                            return false;
                    }
                    // The path is adopted only after a successful write, so a failed Save As keeps
                    // the earlier path.
                    _docFilePath = saveDlg.FileName;
                    IsSaved = true;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>
            /// Each menu handler shows a failure message only on a false result. Cancelled dialogs
            /// return true and stay silent.
            /// </summary>
            private void OnNewDocument(Object sender, RoutedEventArgs e)
            {
                if (!NewDocument())
                    MessageBox.Show("新建失败！");
            }

            private void OnOpenDocument(Object sender, RoutedEventArgs e)
            {
                if (!OpenDocument())
                    MessageBox.Show("打开失败！");
            }

            private void OnSaveDocument(Object sender, RoutedEventArgs e)
            {
                if (!SaveDocument())
                    MessageBox.Show("保存失败！");
            }

            private void OnSaveAsDocument(Object sender, RoutedEventArgs e)
            {
                if (!SaveAsDocument())
                    MessageBox.Show("保存失败！");
            }

            /// <summary>
            /// Runs whenever an import wait window closes, including the close after a successful
            /// import. The flag it sets is reset at the start of the next import thread.
            /// </summary>
            private void WaitWindClosed(object sender, System.EventArgs e)
            {
                CancelImportDoc = true;
                ImportWindow = null;
            }
            /// <summary>
            /// Turns each page of a chosen Office or XPS file into a note-page image. XPS files are
            /// rendered on the UI thread at once. Other types are first converted to XPS on a
            /// worker thread behind a wait window, then rendered on the UI thread. Either way, an
            /// empty active page is removed first, the new pages go after the active page, the
            /// document turns to the next page and is marked unsaved.
            /// </summary>
            private void OnImportDocument(Object sender, RoutedEventArgs e)
            {
                System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
                openDlg.Title = "选择需要注解的文档";
                openDlg.CheckFileExists = true;
                openDlg.Filter = "Office文档,XPS文档|*.doc;*.docx;*.ppt;*.pptx;*.xls;*.xlsx;*.xps";
                
                if (openDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    String fileName = openDlg.FileName;

                    try
                    {
                        String extName = System.IO.Path.GetExtension(fileName).ToLower();

                        if (extName.Equals(".xps"))
                        {
                            // XpsToImages2 returns image file paths in order. A null result adds
                            // nothing.
                            String[] imgFiles = LSDocumentConverter.XpsToImages2(fileName);
                            if (imgFiles != null)
                            {
                                // Pages are first collected in a separate document, so the open
                                // document changes only when at least one page was built.
                                SylaTraDocument tempDoc = new SylaTraDocument();
                                for (int i = 0; i < imgFiles.Length; i++)
                                {
                                    BitmapImage bitmap = new BitmapImage();
                                    bitmap.BeginInit();
                                    bitmap.UriSource = new Uri(imgFiles[i], UriKind.RelativeOrAbsolute);
                                    bitmap.EndInit();

                                    SylaTraPage newPage = new SylaTraPage();
                                    newPage.SetToNotePage(bitmap);
                                    tempDoc.InsertPage(tempDoc.IndexOfActivePage() + i + 1, newPage);
                                    try
                                    {
                                        // Each temporary image is deleted right after its bitmap
                                        // has been set up, and a failed delete is ignored.
                                        File.Delete(imgFiles[i]);
                                    }
                                    catch (Exception) { }
                                }

                                if (tempDoc != null && tempDoc.PageCount > 0)
                                {
                                    if (Document == null)
                                    {
                                        Document = new SylaTraDocument();
                                    }
                                    else
                                    {
                                        // An empty page left as the active page is dropped, so the
                                        // imported pages do not follow a blank one.
                                        if (Document.ActivePage != null && Document.ActivePage.IsEmpty())
                                        {
                                            // 当前页是一张空白页，删除之。
                                            Document.RemoveActivePage();
                                        }
                                    }

                                    for (int i = 0; i < tempDoc.PageCount; i++)
                                    {
                                        // The insert index is read from the active page each time.
                                        // While the active page stays where it is, page i lands at
                                        // active + 1 + i, so with the active page at 2, three
                                        // pages go to 3, 4 and 5.
                                        Document.InsertPage(Document.IndexOfActivePage() + i + 1, tempDoc.GetPage(i));
                                    }

                                    Document.NextPage();
                                    IsSaved = false;
                                }

                            }

                        }
                        else
                        {
                            ThreadStart importThreadStart = delegate()
                            {
                                // Reset here because closing the previous import's wait window
                                // left the flag set.
                                CancelImportDoc = false;
                                OfficeToXpsConversionResult convertResult;

                                // The wait window is shown modally through the dispatcher while
                                // the worker carries on with the conversion. The later BeginInvoke
                                // calls run inside that dialog's nested loop and close it.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    ImportWindow = new WaitWindow();
                                    ImportWindow.Owner = this;
                                    ImportWindow.ShowInTaskbar = false;
                                    ImportWindow.Closed += new EventHandler(WaitWindClosed);
                                    ImportWindow.ShowDialog();
                                }));

                                // ConvertToXps takes the path by ref, so xpsFilePath may hold a
                                // different file afterwards. The images are read from whatever
                                // path it returns.
                                String xpsFilePath = LSDocumentConverter.GetTempXpsFilePath();
                                convertResult = LSDocumentConverter.ConvertToXps(fileName, ref xpsFilePath);

                                // If the user closed the wait window during conversion, the result
                                // is dropped and the document is not touched.
                                if (CancelImportDoc) return;

                                if (convertResult.Result == ConversionResult.OK)
                                {
                                   
                                    this.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                   
                                        // The XPS file is turned into images on the UI thread
                                        // because the pages and the Document are changed there.
                                        String[] imgFiles = LSDocumentConverter.XpsToImages2(xpsFilePath);
                                        if (imgFiles!=null && imgFiles.Length > 0)
                                        {
                                            if (Document == null)
                                            {
                                                Document = new SylaTraDocument();
                                            }
                                            else
                                            {
                                                if (Document.ActivePage != null && Document.ActivePage.IsEmpty())
                                                {
                                                    // 当前页是一张空白页， 删除之。
                                                    Document.RemoveActivePage();
                                                }
                                            }


                                            for (int i = 0; i < imgFiles.Length; i++)
                                            {
                                                BitmapImage bitmap = new BitmapImage();
                                                bitmap.BeginInit();
                                                bitmap.UriSource = new Uri(imgFiles[i], UriKind.RelativeOrAbsolute);
                                                bitmap.EndInit();

                                                SylaTraPage newPage = new SylaTraPage();
                                                newPage.SetToNotePage(bitmap);
                                                Document.InsertPage(Document.IndexOfActivePage() + i + 1, newPage);
                                                try
                                                {
                                                    File.Delete(imgFiles[i]);
                                                }
                                                catch (Exception) { }
                                            }

                                            Document.NextPage();
                                            IsSaved = false;
                                        }

                                        if (ImportWindow != null)
                                        {
                                            ImportWindow.Close();
                                        }
                                    }));

                                    return;
                                }

                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    if (ImportWindow != null)
                                    {
                                        ImportWindow.Close();
                                    }
                                }));

                                // Every failed conversion ends here. The close of the wait window
                                // is queued, and the message box is shown from the worker thread.
                                MessageBox.Show("导入失败，打开 Micorsoft Office 失败。");
                            };

                            Thread importThread = new Thread(importThreadStart);
                            importThread.Start();

                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions raised while setting up the import on the UI thread show
                        // their full text.
                        MessageBox.Show("导入异常：\n" + ex.ToString());
                    }
                }
            }

            /// <summary>
            /// Renders every page to temporary images with DocumentToImages. It then builds a
            /// PowerPoint file when the second filter is chosen and a Word file otherwise. A false
            /// result and an exception both show the same failure message.
            /// </summary>
            private void OnExportDocument(Object sender, RoutedEventArgs e)
            {
                if (Document == null || Document.PageCount <= 0)
                {
                    return;
                }

                AppConfig pref = AppConfig.GetInstance();
                String docPath = pref.GetOption(OptionEnum.DocPath);

                System.Windows.Forms.SaveFileDialog saveDlg = new System.Windows.Forms.SaveFileDialog();
                saveDlg.InitialDirectory = docPath;
                saveDlg.FileName = "未命名";
                saveDlg.AddExtension = true;
                saveDlg.Filter = "Word文件 (*.doc)|*.doc|" +
                        "PPT文件 (*.ppt)|*.ppt";
                saveDlg.FilterIndex = 1;
                saveDlg.RestoreDirectory = true;
                saveDlg.AddExtension = true;

                if (saveDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                try
                {
                    // 生成临时图片文件，再按所选类型写入所选文件
                    String[] imgFiles = LSDocumentConverter.DocumentToImages(Document, null);
                    if (!(saveDlg.FilterIndex == 2 ? LSDocumentConverter.ImagesToPpt(imgFiles, saveDlg.FileName) : LSDocumentConverter.ImagesToDoc(imgFiles, saveDlg.FileName)))
                    {
                        MessageBox.Show("导出失败！");
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("导出失败！");
                }
            }

           private void OnExportToPicture(Object sender, RoutedEventArgs e)
            {

            }

            private void OnExportToPPT(Object sender, RoutedEventArgs e)
            {

            }

            private void OnExportToPDF(Object sender, RoutedEventArgs e)
            {

            }

            private void OnPrintDocument(Object sender, RoutedEventArgs e)
            {

            }

            private void OnEmailDocument(Object sender, RoutedEventArgs e)
            {

            }

            /// <summary>
            /// Uploads a chosen file to the cloud account while a modal wait window blocks this
            /// window. The worker sets res to -1, changes it to 0 only when UserUpload returns 0,
            /// and queues the window's close. ShowDialog returns after that close, so res is final
            /// when read below. On success the server's user document list is reloaded.
            /// </summary>
            private void OnUploadDocument(Object sender, RoutedEventArgs e)
            {
                LCServer lcServer = LCServer.GetInstance();
                // Nothing is asked or uploaded until the account is online.
                if (!lcServer.IsOnline)
                {
                    MessageBox.Show(this, "请先登录云账号。", "提示");
                    return;
                }

                AppConfig pref = AppConfig.GetInstance();
                String docPath = pref.GetOption(OptionEnum.DocPath);

                System.Windows.Forms.OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
                openDlg.InitialDirectory = docPath;
                openDlg.Filter = "SylaTra Files (*.lsn)|*.lsn|All files (*.*)|*.*";
                openDlg.FilterIndex = 1;
                openDlg.RestoreDirectory = true;
                openDlg.Title = "选择文件";
                if (openDlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                WaitWindow window = new WaitWindow();
                window.Owner = this;
                window.MsgTB.Text = "正在上传...";
                window.CancelBtn.Visibility = Visibility.Hidden;
                int res = 0;
                // The worker clears this flag when the upload is done, and ShowDialog is skipped
                // if that has already happened by this point.
                bool uploading = true;
                Thread thd = new Thread(new ThreadStart(delegate()
                {
                    res = -1;
                    try
                    {
                        int ret = lcServer.UserUpload(openDlg.FileName);
                        if (ret == 0)
                        {
                            res = 0;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    if (window != null)
                    {
                        // The close is queued on the UI thread because the window belongs to it,
                        // and clearing window stops a second close.
                        this.Dispatcher.BeginInvoke(
                            new System.Action(() =>
                            {
                                window.Close();
                                window = null;
                            }));
                    }
                    uploading = false;
                }));
                thd.Start();

                if (uploading)
                {
                    window.ShowDialog();
                }


                if (res != 0)
                {
                    MessageBox.Show(this, "上传失败！");
                }
                else
                {
                    lcServer.UserDocNode.StartLoadChildren();
                }
            }

            private void DownloadProgress(object sender, System.Net.DownloadProgressChangedEventArgs e)
            {

            }

            private void DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
            {

            }
            #endregion
        
            #region 背景色操作
            /// <summary>
            /// The preset buttons replace the active page's background with a solid colour and do
            /// nothing without an active page.
            /// </summary>
            private void BtnBgColWhite_Click(object sender, RoutedEventArgs e)
            {
                if (Document != null && Document.ActivePage != null)
                {
                    Document.ActivePage.Background = new SolidColorBrush(Colors.White);
                }
            }

            private void BtnBgColBlue_Click(object sender, RoutedEventArgs e)
            {
                if (Document != null && Document.ActivePage != null)
                {
                    Document.ActivePage.Background = new SolidColorBrush(Color.FromArgb(255, 18, 55, 47));
                }
            }

            private void BtnBgColBlack_Click(object sender, RoutedEventArgs e)
            {
                if (Document != null && Document.ActivePage != null)
                {
                    Document.ActivePage.Background = new SolidColorBrush(Colors.Black);
                }
            }

            /// <summary>
            /// Opening the more-colours popup first loads the page's current solid background into
            /// the picker. Like the zoom popup, it opens on focus and closes when focus is lost.
            /// </summary>
            private void BtnBgColMore_GotFocus(object sender, RoutedEventArgs e)
            {
                if (Document != null && Document.ActivePage != null)
                {
                    SolidColorBrush colBrush = Document.ActivePage.Background as SolidColorBrush;
                    if (colBrush != null)
                    {
                        BgColPicker.SelectedColor = colBrush.Color;
                    }
                }
                BgColMorePopup.PlacementTarget = wrapPanel1;
                BgColMorePopup.IsOpen = true;
            }

            private void BtnBgColMore_LostFocus(object sender, RoutedEventArgs e)
            {
                BgColMorePopup.IsOpen = false;
            }

            /// <summary>
            /// Each picker change is applied to the active page at once.
            /// </summary>
            private void BgColorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
            {
                if (Document != null && Document.ActivePage != null)
                {
                    Document.ActivePage.Background = new SolidColorBrush(e.NewValue);
                }
            }

            /// <summary>
            /// One routed handler serves all grid choices. The clicked element's Tag holds the grid
            /// type as a number, so Tag "2" sets BackgroundGrid to 2. Elements without a Tag, or
            /// whose Tag text is not a whole number, are ignored.
            /// </summary>
            private void HandleSetBgGrid(object sender, RoutedEventArgs e)
            {
                FrameworkElement source = e.OriginalSource as FrameworkElement;
                if (source != null && source.Tag != null)
                {
                    if (Document != null && Document.ActivePage != null)
                    {
                        String tagStr = source.Tag.ToString();
                        try
                        {
                            int type = Convert.ToInt32(tagStr);
                            Document.ActivePage.BackgroundGrid = type;
                        }
                        catch (Exception)
                        {

                        }
                    }

                }
            }
            #endregion
        
            #region 高级绘图工具
            private void BtnToolCalculator_Click(object sender, RoutedEventArgs e)
            {
                WindowAppHelper.OpenCalc();
            }

            private void BtnToolOsk_Click(object sender, RoutedEventArgs e)
            {
                WindowAppHelper.OpenTabTip();
            }

            LSCameraWindow cameraWindow = null;

            /// <summary>
            /// Spotlight and curtain exclude each other. Checking one unchecks the other, which
            /// runs that button's Unchecked handler and hides its tool in the document window.
            /// </summary>
            private void RBtnSpotlight_Checked(object sender, RoutedEventArgs e)
            {
                RBtnCover.IsChecked = false;
                DocWindow.SetToolVisible(PageToolEnum.Spotlight, true);
            }

            private void RBtnSpotlight_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Spotlight, false);
            }

            private void RBtnCover_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Curtain, false);
            }

            private void RBtnCover_Checked(object sender, RoutedEventArgs e)
            {
                RBtnSpotlight.IsChecked = false;
                DocWindow.SetToolVisible(PageToolEnum.Curtain, true);
            }

            /// <summary>
            /// Captures a chosen screen area and adds it centred on the active page at the area's
            /// size. An area from (0, 0) to (400, 300) on a 1600 by 900 page lands at (600, 300).
            /// Cancelling adds nothing.
            /// </summary>
            private void BtnScreenshot_Click(object sender, RoutedEventArgs e)
            {
                CaptureRectWindow cw = new CaptureRectWindow();
                cw.HideSetBtn();
                cw.ShowDialog();

                if (cw.DialogResult!=null && (bool)cw.DialogResult)
                {
                    ImageSource img = cw.GetScreenshot();

                    double pageWidth = DocWindow.PageWidth();
                    double pageHeight = DocWindow.PageHeight();
                    double wantWid = pageWidth * 0.5;
                    double wantHei = pageHeight * 0.5;
                    double imageWid = cw.AreaRight - cw.AreaLeft;
                    double imageHei = cw.AreaBottom - cw.AreaTop;
                    double imageX = wantWid - imageWid * 0.5;
                    double imageY = wantHei - imageHei * 0.5;
                    LSPageObjectImage image = new LSPageObjectImage(img, imageX, imageY, imageWid, imageHei);
                    Document.ActivePage.AddObj(image);
                }
            }

            /// <summary>
            /// Each ruler, magnifier and timer button only shows or hides the matching tool in the
            /// document window. ListenDocWindow keeps the buttons in step when a tool changes
            /// there.
            /// </summary>
            private void RBtnRulerCompass_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.RulerCompass, true);
            }
            private void RBtnRulerCompass_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.RulerCompass, false);
            }

            private void RBtnRuler180_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler180, true);
            }

            private void RBtnRuler180_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler180, false);
            }

            private void RBtnRulerAngle_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.RulerAngle, true);
            }

            private void RBtnRulerAngle_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.RulerAngle, false);
            }

            private void RBtnRuler30_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler30, true);
            }

            private void RBtnRuler30_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler30, false);
            }

            private void RBtnRuler45_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler45, true);
            }

            private void RBtnRuler45_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Ruler45, false);
            }

            private void RBtnMagnifier_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Magnifier, true);
            }

            private void RBtnMagnifier_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Magnifier, false);
            }

            private void RBtnTimer_Unchecked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Timer, false);
            }

            private void RBtnTimer_Checked(object sender, RoutedEventArgs e)
            {
                DocWindow.SetToolVisible(PageToolEnum.Timer, true);
            }

            /// <summary>
            /// Opens one camera window, owned by this window, and listens for its close and its
            /// snapshots. Checking the button again while that window is open does nothing.
            /// </summary>
            private void RBtnZhanTai_Checked(object sender, RoutedEventArgs e)
            {
                if (cameraWindow == null)
                {
                    cameraWindow = new LSCameraWindow();
                    cameraWindow.Owner = this;
                    cameraWindow.AddListener(new CameraWindowListener(this));
                    cameraWindow.Show();
                }
            }

            /// <summary>
            /// Passes camera window events on to the main window through its private members.
            /// </summary>
            private class CameraWindowListener : LSCameraWindowListener
            {
                SylaTraMainWindow mainWindow;

                public CameraWindowListener(SylaTraMainWindow w)
                {
                    mainWindow = w;
                }

                /// <summary>
                /// The field is cleared before the button is unchecked, so the Unchecked handler
                /// that follows finds no window and does not try to close it a second time.
                /// </summary>
                public void OnClosed()
                {
                    mainWindow.cameraWindow = null;
                    mainWindow.RBtnZhanTai.IsChecked = false;
                }

                /// <summary>
                /// Adds the snapshot centred on the active page. A document, a board page and an
                /// active page are created first when missing, so the snapshot has somewhere to go.
                /// </summary>
                public void OnSnapshot(System.Windows.Media.Imaging.BitmapSource bs)
                {
                    double pageWidth = mainWindow.DocWindow.PageWidth();
                    double pageHeight = mainWindow.DocWindow.PageHeight();
                    double wantWid = pageWidth * 0.5;
                    double wantHei = pageHeight * 0.5;
                    double imageWid = bs.Width;
                    double imageHei = bs.Height;
                    double imageX = wantWid - imageWid * 0.5;
                    double imageY = wantHei - imageHei * 0.5;
                    if (mainWindow.Document == null)
                    {
                        mainWindow.Document = new SylaTraDocument();
                    }
                    // A new or emptied document gets a blank board page before the snapshot is
                    // placed.
                    if (mainWindow.Document.PageCount == 0)
                    {
                        SylaTraPage page = new SylaTraPage();
                        page.SetToBoardPage();
                        mainWindow.Document.AddPage(page);
                    }
                    if (mainWindow.Document.ActivePage == null)
                    {
                        mainWindow.Document.TurnToPage(0);
                    }
                    LSPageObjectImage image = new LSPageObjectImage(bs, imageX, imageY, imageWid, imageHei);
                    mainWindow.Document.ActivePage.AddObj(image);
                }
            }

            /// <summary>
            /// Closes the camera window when the button is unchecked here. The listener has already
            /// cleared the field when the window closed by itself.
            /// </summary>
            private void RBtnZhanTai_Unchecked(object sender, RoutedEventArgs e)
            {
                if (cameraWindow != null)
                {
                    cameraWindow.Close();
                    cameraWindow = null;
                }
            }
        
            #endregion
        
            #region 关于
            private void OnUpdate(object sender, RoutedEventArgs e)
            {
               
            }
            /// <summary>
            /// ForegroundRect is visible exactly while the modal About box is open, because
            /// ShowDialog blocks until that box closes.
            /// </summary>
            private void OnAbout(Object sender, RoutedEventArgs e)
            {
                AboutWindow abtWnd = new AboutWindow();
                abtWnd.Owner = this;
                ForegroundRect.Visibility = Visibility.Visible;
                abtWnd.ShowDialog();
                ForegroundRect.Visibility = Visibility.Hidden;
            }
        #endregion
    }
}
