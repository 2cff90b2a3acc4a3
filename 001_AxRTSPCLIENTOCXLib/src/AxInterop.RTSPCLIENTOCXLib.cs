/*
 * Hosts a COM ActiveX control inside Windows Forms through AxHost and exposes its methods as
 * managed calls. AxHost creates the control from its class ID. It then calls AttachInterfaces to
 * fetch the control's interface into the ocx field, and CreateSink to connect an event sink
 * through a connection point. DetachSink disconnects that sink. Each public method checks that ocx
 * has been fetched, forwards its arguments unchanged and returns the control's result as is.
 */
namespace AxRTSPCLIENTOCXLib
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System.Runtime.InteropServices;

  /// <summary>
  /// With ClassInterfaceType.None, COM sees only the implemented event interface and no generated
  /// class interface.
  /// </summary>
  [ClassInterface(ClassInterfaceType.None)]
  public class AxRTSPClientOCXEventMulticaster :
    RTSPCLIENTOCXLib._DRTSPClientOCXEvents
  {

    /// <summary>
    /// Set once by the constructor and names the control that owns this sink.
    /// </summary>
    private AxRTSPClientOCX parent;

    public AxRTSPClientOCXEventMulticaster(AxRTSPClientOCX parent)
    {
      this.parent = parent;
    }
  }

  /// <summary>
  /// This class ID matches the string passed to the base constructor, which AxHost uses to create
  /// the control.
  /// </summary>
  [DesignTimeVisible(true)]
  [AxHost.ClsidAttribute("{bb205caa-4f6f-4c43-b600-eb0fc1666b16}")]
  public class AxRTSPClientOCX : AxHost
  {

    /// <summary>
    /// Null until AttachInterfaces succeeds, so every wrapper below checks it before forwarding.
    /// </summary>
    private RTSPCLIENTOCXLib._DRTSPClientOCX ocx;
    private AxRTSPClientOCXEventMulticaster
      eventMulticaster = null;

    /// <summary>
    /// Keeps the connection made in CreateSink so DetachSink can disconnect it; stays null if
    /// connecting threw.
    /// </summary>
    private ConnectionPointCookie cookie;

    public AxRTSPClientOCX() : 
      base("bb205caa-4f6f-4c43-b600-eb0fc1666b16")
    {
      // Registers AboutBox so AxHost can call it when an about box is requested.
      SetAboutBoxDelegate(new AboutBoxDelegate(AboutBox));
    }

    // Wraps ocx.PlayURL() method
    public virtual int PlayURL(string url)
    {
      // Calling before the control exists throws, and the exception carries the method name so the
      // caller can tell which call came too early.
      if (ocx == null)
        throw new InvalidActiveXStateException("PlayURL", ActiveXInvokeKind.MethodInvoke);
      
      return ocx.PlayURL(url);
    }

    // Wraps ocx.TearDown() method
    public virtual int TearDown()
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("TearDown", ActiveXInvokeKind.MethodInvoke);
      return ocx.TearDown();
    }

    // Wraps ocx.PlayURLS() method
    public virtual int PlayURLS(string localurl, string upnpurl, string stunurl, string stunip, int stunport)
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("PlayURLS", ActiveXInvokeKind.MethodInvoke);
      return ocx.PlayURLS(localurl, upnpurl, stunurl, stunip, stunport);
    }

    /// <summary>
    /// The scale value is handed straight to the control; no range check happens here.
    /// </summary>
    public virtual int FastPaly(float scale)
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("FastPaly", ActiveXInvokeKind.MethodInvoke);
      return ocx.FastPaly(scale);
    }

    public virtual int SetRequestTimeout(int t)
    {
      if (this.ocx == null)
        throw new InvalidActiveXStateException("SetRequestTimeout", ActiveXInvokeKind.MethodInvoke);
      return this.ocx.SetRequestTimeout(t);
    }

    // Wraps ocx.Pause() method
    public virtual int Pause()
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("Pause", ActiveXInvokeKind.MethodInvoke);
      return ocx.Pause();
    }

    // Wraps ocx.Replay() method
    public virtual int Replay()
    {
      if (ocx == null)
        throw new InvalidActiveXStateException("Replay", ActiveXInvokeKind.MethodInvoke);
      return ocx.Replay();
    }

    public virtual int Snap(string filename)
    {
      if (ocx == null)
        throw new InvalidActiveXStateException("Snap", ActiveXInvokeKind.MethodInvoke);
      return ocx.Snap(filename);
    }

    // Wraps ocx.StartRecord() method    
    public virtual int StartRecord(string filename)
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("StartRecord", ActiveXInvokeKind.MethodInvoke);
      return ocx.StartRecord(filename);
    }

    // Wraps ocx.StopRecord() method
    public virtual int StopRecord()
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("StopRecord", ActiveXInvokeKind.MethodInvoke);
      return ocx.StopRecord();
    }

    // Wraps ocx.PlayFile() method
    public virtual int PlayFile(string filename)
    {
      if (ocx == null)
	      throw new InvalidActiveXStateException("PlayFile", ActiveXInvokeKind.MethodInvoke);
      return ocx.PlayFile(filename);
    }

    // Wraps ocx.StopPlayFile() method
    public virtual int StopPlayFile()
    {
      if (ocx == null)
	throw new InvalidActiveXStateException("StopPlayFile", ActiveXInvokeKind.MethodInvoke);
      return ocx.StopPlayFile();
    }

    // Wraps ocx.SetupAudio() method
    public virtual void SetupAudio(bool opened)
    {
      if (ocx == null)
        throw new InvalidActiveXStateException("SetupAudio", ActiveXInvokeKind.MethodInvoke);
      ocx.SetupAudio(opened);
    }

    // Wraps ocx.AboutBox() method
    public virtual void AboutBox()
    {
      if (ocx == null)
        throw new InvalidActiveXStateException("AboutBox", ActiveXInvokeKind.MethodInvoke);
      ocx.AboutBox();      
    }

    protected override void CreateSink() 
    {
      try
      {
        eventMulticaster = new AxRTSPClientOCXEventMulticaster(this);
        // Runs after AttachInterfaces, so ocx is the fetched interface; if it is null or the
        // connection throws, the empty catch swallows it and cookie stays null.
        cookie = new ConnectionPointCookie(ocx, eventMulticaster,
        typeof(RTSPCLIENTOCXLib._DRTSPClientOCXEvents));
      }
      catch (Exception) 
      {
      }
    }

    protected override void DetachSink() 
    {
      try 
      {
        // When CreateSink failed, cookie is null and this call throws, which the empty catch
        // absorbs.
        cookie.Disconnect();
      }
      catch (Exception) 
      {
      }
    }

    protected override void AttachInterfaces() 
    {
      try 
      {
        // A failed fetch or cast is swallowed, leaving ocx null so each wrapper throws
        // InvalidActiveXStateException instead.
        ocx =
          (RTSPCLIENTOCXLib._DRTSPClientOCX) GetOcx();
      }
      catch (Exception) 
      {
      }
    }
  }
}
