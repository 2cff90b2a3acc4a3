namespace SylaTra
{
    /// <summary>
    /// SylaTraPageView.EditingMode 的取值，见 SylaTraPageView 中的模式列表
    /// </summary>
    public static class InkCanvasEditingMode
    {
        public const int Select = 0;        // 选择编辑
        public const int EraseByPoint = 1;  // 笔迹橡皮
        public const int EraseByStroke = 2; // 对象橡皮
        public const int MovePage = 5;      // 视图移动
        public const int Ink = 10;          // 手绘墨迹
        public const int RecognizeText = 11; // 文字识别
        public const int RecognizeShape = 12; // 图形识别
        public const int FreeDraw = 13;     // 自由绘图
        public const int CreateShape = 20;  // 绘制图形
        public const int Fill = 25;         // 填充
        public const int AddText = 30;      // 添加文本
    }
}
