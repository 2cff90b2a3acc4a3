using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Seldalio.Campus.Protocol.Com.Obrino;
using Seldalio.Campus.Protocol.Http.Cdma.Param;
using Seldalio.Campus.Protocol.Http.Cdma.Request;
using Seldalio.Campus.Protocol.Http.Seldalio.Response;
using Seldalio.Campus.Protocol.UDP.Dalmezo;
using Seldalio.Campus.Protocol.UDP.Dalmezo.Body;
using Seldalio.Campus.Protocol.UDP.Dalmezo.Re;
using Seldalio.Campus.Protocol.Wes.Chongq;
using Seldalio.Campus.Protocol.Wes.Chongq.Mod;
using Seldalio.Campus.Protocol.Wes.Guog;
using Xunit;
using SRequest = Seldalio.Campus.Protocol.Http.Seldalio.Request;

public class ProtocolTests
{
    /// <summary>
    /// Right-pads with spaces to len characters, like a fixed-width text field.
    /// </summary>
    static string P(string s, int len) => s.PadRight(len);
    /// <summary>
    /// The length field counts body bytes plus 10: four for itself, two for the code and four for
    /// the serial. Body "1" gives "0011".
    /// </summary>
    static string Framed(string fno, string seq, string body) => (Encoding.Default.GetByteCount(body) + 10).ToString("0000") + fno + seq + body;

    /// <summary>
    /// Each row holds a body, its function code and the expected body text. Counts take two digits,
    /// card codes 18 and class names 31. Comma lists split into several fields, and CC interleaves
    /// old and new pairs.
    /// </summary>
    public static TheoryData<IBase, string, string> Bodies => new TheoryData<IBase, string, string>
    {
        { new BCardDelAll { DeleteAll = "1" }, "CA", "1" },
        { new BCardDel { DownNum = "5", CardCode = "A1,B2" }, "CD", "05" + P("A1", 18) + P("B2", 18) },
        { new BCardChange { DownNum = "7", OldCardCode = "O1,O2", NewCardCode = "N1,N2" }, "CC", "07" + P("O1", 18) + P("N1", 18) + P("O2", 18) + P("N2", 18) },
        { new BClassDel { DownNum = "5", ClassName = "C1" }, "LD", "05" + P("C1", 31) },
        { new BClassChange { DownNum = "12", OldClassName = "A", NewClassName = "B" }, "LC", "12" + P("A", 31) + P("B", 31) },
        { new BResult { ResultCode = "0" }, "RS", "0" },
        { new BAuthentic { DeviceID = "DEV1", Reserved = "" }, "AU", P("DEV1", 18) + P("", 8) },
    };

    [Theory, MemberData(nameof(Bodies))]
    public void LsString_builds_command_packet(IBase body, string fno, string expected)
    {
        var p = new Package { Body = body };
        // Framed is evaluated before LsString, so the serial already in Head is the one expected
        // in the frame.
        Assert.Equal(Framed(fno, p.Head.Seqno, expected), p.LsString());
    }

    [Theory] // Integer keeps the rightmost digits, a null field adds nothing, multibyte text is padded to 31 Encoding.Default (UTF-8) bytes
    [InlineData("123", "AB", "23", 29)]
    [InlineData(null, "AB", "", 29)]
    [InlineData("5", "班级", "05", 25)]
    public void LsString_pads_fields(string downNum, string className, string sent, int pad)
    {
        var p = new Package { Body = new BClassDel { DownNum = downNum, ClassName = className } };
        Assert.Equal(Framed("LD", p.Head.Seqno, sent + className + new string(' ', pad)), p.LsString());
    }

    [Fact]
    public void ConBody_parses_attendance_and_leaves_the_rest()
    {
        // Two frames back to back. Only the first is parsed, and the second must come back whole
        // in left.
        string msg = Framed("SA", "0042", P("DEV1", 18) + P("CARD9", 18) + P("S01", 18) + "20240102030405" + "1") + "0011RS00010";
        var p = new Package();
        Assert.True(p.ConBody(msg, out string left));
        var a = Assert.IsType<BStudentAttend>(p.Body);
        // CardID keeps its trailing padding to 18 characters.
        Assert.Equal(new[] { "SA", "0042", P("CARD9", 18), "20240102030405", "1", "0011RS00010" }, new[] { p.Head.Fno, p.Head.Seqno, a.CardID, a.Start_Time, a.Opt_type, left });
    }

    [Fact]
    public void ConBody_cuts_multibyte_text_in_bytes()
    {
        // A round trip followed by a second frame. Cutting by characters instead of bytes would
        // break the split at "0011RS00010".
        string msg = new Package { Body = new BClassDel { DownNum = "5", ClassName = "班级" } }.LsString() + "0011RS00010";
        var p = new Package();
        Assert.True(p.ConBody(msg, out string left));
        Assert.Equal(new[] { "班级" + new string(' ', 25), "0011RS00010" }, new[] { ((BClassDel)p.Body).ClassName, left });
    }

    [Theory] // the other reply kinds; an unknown function number and a buffer shorter than its stated length give false
    [InlineData("AU", 26, 0, typeof(BAuthentic))]
    [InlineData("DS", 108, 0, typeof(RDeviceStatus))]
    [InlineData("RS", 1, 0, typeof(BResult))]
    [InlineData("ZZ", 1, 0, null)]
    [InlineData("RS", 1, 1, null)]
    public void ConBody_reads_reply_kinds(string fno, int len, int missing, Type type)
    {
        // The body is len sevens; missing drops trailing characters so the buffer is shorter than
        // its stated length.
        string msg = Framed(fno, "0001", new string('7', len));
        var p = new Package();
        Assert.Equal(type != null, p.ConBody(msg.Substring(0, msg.Length - missing), out _));
        // On failure Body stays null.
        Assert.Equal(type, p.Body?.GetType());
    }

    [Fact]
    public void GetPropertyInfoArray_lists_head_and_body_fields_by_ordinal()
    {
        var p = new Package { Body = new BClassDel { DownNum = "5", ClassName = "X" } };
        p.LsString();
        // Values come out in ordinal order, with head and body fields interleaved; the first value
        // is null.
        Assert.Equal(new[] { null, "5", "LD", "X", p.Head.Seqno }, p.GetPropertyInfoArray().Select(x => x.Value));
    }

    [Fact]
    public void Trans_decodes_answer_frame()
    {
        string hex = "FFEE" + "0B0112" + "0001" + "11223344" + "01" + "0500FF80010204081020" + "CC" + "0B01";
        // The hex string is passed by ref; consumed text is removed and the unread tail stays.
        StuLsData d = TransData.Trans(ref hex);
        StuData sd = Assert.Single(d.StuDatas);
        Assert.Equal("0B|01|00|01|11223344|01|10", string.Join("|", d.Head, d.Addr, d.Status, d.TagCount, sd.CardCode, sd.TopicType, sd.Datas[9].Ask));
        Assert.Equal("AC,,ABCDEFGH,H,A,B,C,D,E,F", string.Join(",", sd.Datas.Select(x => x.Ans)));
        // The trailing "0B01" is not a complete frame, so it remains for the next call.
        Assert.Equal("0B01", hex);
    }

    [Theory] // too short (untouched), no start byte, a frame of 3 bytes or fewer (skipped), incomplete frames and a start byte without its header (kept)
    [InlineData("0B0112AABB", "0B0112AABB")]
    [InlineData("FFFFFFFFFFFFFF", "")]
    [InlineData("0B0103AABBCCDD", "DD")]
    [InlineData("EE0B0110AABBCCDD0011", "0B0110AABBCCDD0011")]
    [InlineData("EEEEEEEE0B0103AA", "0B0103AA")]
    [InlineData("EEEEEEEEEE0B01", "0B01")]
    public void Trans_returns_null(string hex, string left)
    {
        Assert.Null(TransData.Trans(ref hex));
        Assert.Equal(left, hex);
    }

    [Fact]
    public void Seldalio_requests_are_read()
    {
        var login = new SRequest.RequestLogin();
        // '@'-separated fields; "1" and "0" read as True and False.
        login.SetProperties("4@1@2@0@1@3@XT-9");
        var white = new SRequest.RequestSetWhiteList();
        white.SetProperties("1");
        var report = new SRequest.RequestSinglePointReport();
        report.SetProperties("E116.3N40.2T2008-05-22 09:59:59@1");
        SRequest.Request hb = new SRequest.RequestRequestHeartbeatPackets();
        // The heartbeat has no content, so null is passed.
        hb.SetProperties(null);
        Assert.Equal("4|True|2|False|True|3|XT-9", string.Join("|", login.ButtonNumber, login.HasSOS, login.TerminalType, login.HasAreaAlarm, login.HasSetCallNumber, login.ProtocolVersion, login.EquipmentModel));
        Assert.Equal("1|1|E116.3N40.2T2008-05-22 09:59:59|45", string.Join("|", white.State, report.ReportType, report.Location, hb.TypeCode));
    }

    [Theory] // east ('E' at index 0) and west/south positions; a Location of 10 characters or fewer gives "0"
    [InlineData("E116.3N40.2T2008-05-22 09:59:59", "116.3", "40.2")]
    [InlineData("W074.0S33.9T2008-05-22 09:59:59", "074.0", "33.9")]
    [InlineData("E1N2T3", "0", "0")]
    public void SinglePointReport_splits_position(string location, string lat, string lng)
    {
        var r = new SRequest.RequestSinglePointReport { Location = location };
        // lat holds the number after E or W, and lng the number after N or S.
        Assert.Equal(lat + "|" + lng, r.lat + "|" + r.lng);
    }

    [Fact]
    public void Seldalio_responses_are_written()
    {
        Response[] rs = { new ResponseRemoteOperation { Restart = 1, Restore = 0 }, new ResponseSetPullUp { Content = "ok" }, new ResponseSetWhiteList { DeleteNumber = "a", IncomingLimit = 5, Cycle = "3" } };
        // The white list output has an empty slot between "a" and "5".
        Assert.Equal(new[] { "20:10", "18:ok", "06:a@@5@3" }, rs.Select(r => r.TypeCode + ":" + r.GetMessageString()));
    }

    /// <summary>
    /// These subclasses are used only to read each parameter's Code.
    /// </summary>
    class Clock : PClockAlarm { }
    class SmsNo : PSmsNumber { }
    class SmsSet : PSmsSetting { }
    class Own : POwnNumber { }
    class White : PWhiteList { }

    [Fact]
    public void Cdma_set_command_and_parameter_codes()
    {
        var cmd = new RSetCommand { Command = "2" };
        cmd.SetProperties("1");
        Assert.Equal("01:2", cmd.MessageCode + ":" + cmd.GetMessageString());
        // The codes in order are "a", "2", "b", "9" and "7".
        Assert.Equal("a2b97", string.Concat(new Parameter[] { new Clock(), new SmsNo(), new SmsSet(), new Own(), new White() }.Select(x => x.Code)));
    }

    [Fact]
    public void Sign_certifies_and_verifies_through_dll()
    {
        var s = new sign();
        object token = s.Certificate(new object[] { "app1", "hello" });
        // The same token fails when the content differs.
        Assert.Equal(new object[] { true, false }, new[] { s.TokenVerify(new[] { token, "app1", "hello" }), s.TokenVerify(new[] { token, "app1", "other" }) });
    }

    [Fact]
    public void Access_records_sync_through_dll()
    {
        var sync = new AccessRecordSyncV2();
        object arr = sync.ConsArray(new List<AccessRecord> {
            new AccessRecord { DeviceID = "D1", CardID = "C1", CardTime = "2024-01-02 03:04:05", CardType = "1" },
            new AccessRecord { DeviceID = "D1", CardID = "", CardTime = "2024-01-02 03:04:06", CardType = "1" } });
        CardRecordSyncResult r = sync.CardRecordSyncV2(new[] { arr });
        // Expects ResultCode 1, one of two records accepted, and a 32-character transaction ID.
        Assert.Equal("1:1/2 accepted:32", r.ResultCode + ":" + r.ResultMsg + ":" + r.TransactionID.Length);
    }
}
