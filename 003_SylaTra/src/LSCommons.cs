using System.Windows.Media;

namespace SylaTra
{
    public enum InkEraserShapes
    {
        Rect,
        Circle
    }

    public enum PenEnum
    {
        Pencil, //铅笔
        Pen, //钢笔
        WritingBrush, //毛笔
        Highlighter, //荧光笔
        Brush, //画刷
        Paint, //画笔
    }

    public enum PageToolEnum
    {
        Ruler180,//大三角板
        Ruler30,//小三角板
        Ruler45,//中三角板
        RulerAngle,//活动角尺
        RulerCompass,//圆规
        Curtain,//幕布
        Spotlight,//聚光灯
        Magnifier,//放大镜
        Timer, // 计时器
    }

    public interface INotifyShapeCreated
    {
        event ShapeCreatedEventHandler ShapeCreated;
    }
    /// <summary>
    /// Carries the Geometry of a shape once it has been created; raised through
    /// INotifyShapeCreated.ShapeCreated.
    /// </summary>
    public delegate void ShapeCreatedEventHandler(object sender, Geometry p);
}
