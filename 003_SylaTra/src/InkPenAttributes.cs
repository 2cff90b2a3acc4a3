/*
 * Holds a pen's color, thickness, curve-fitting flag and pressure flag; setters are private and no
 * method here alters an existing instance, so each change is made by cloning and setting one
 * property on the copy, leaving the caller's object unchanged.
 */
using System.Windows.Media;

namespace SylaTra
{
    /// <summary>
    /// インクペンの属性を格納
    /// 色、太さ、直線化、筆圧無視 プロパティでアクセス可能。
    /// </summary>
    public class InkPenAttributes
    {
        /// <summary>色</summary>
        public Color InkColor { get; private set; }

        /// <summary>太さ</summary>
        public double Thickness { get; private set; }

        /// <summary>フィットトゥカーブ</summary>
        public bool FitToCurve { get; private set; }

        /// <summary>プレッシャーレスポンス</summary>
        public bool IgnorePressure { get; private set; }

        
        /// <summary>
        /// 初期化
        /// </summary>
        public InkPenAttributes(Color color, double thickness, bool fitToCurve, bool ignorePressure) {
            // Values are stored exactly as given, with no range check, so a zero or negative
            // thickness is kept as is.
            this.InkColor 		= color;
            this.Thickness 		= thickness;
            this.FitToCurve 	= fitToCurve;
            this.IgnorePressure 	= ignorePressure;
        }
        
        /// <summary>塗料色を変えて新規にインスタンスを生成して返す</summary>
        public InkPenAttributes CreateWithNewColor(Color c) {
            // Cloning first keeps the caller's color; the private setter is reachable because the
            // copy is the same class.
            InkPenAttributes newObj = this.Clone();
            newObj.InkColor = c;
            return newObj;
        }
        
        /// <summary>太さを変えて新規にインスタンスを生成して返す</summary>
        public InkPenAttributes CreateWithNewThickness(double d) {
            InkPenAttributes newObj = this.Clone();
            newObj.Thickness = d;
            return newObj;
        }

        /// <summary>直線化を変えて新規にインスタンスを生成して返す</summary>
        public InkPenAttributes CreateWithNewFitToCurve(bool b) {
            InkPenAttributes newObj = this.Clone();
            newObj.FitToCurve = b;
            return newObj;
        }
        
        /// <summary>筆圧無視を変えて新規にインスタンスを生成して返す</summary>
        public InkPenAttributes CreateWithNewIgnorePressure(bool b) {
            InkPenAttributes newObj = this.Clone();
            newObj.IgnorePressure = b;
            return newObj;
        }

        /// <summary>自分のクローンを返す</summary>
        public InkPenAttributes Clone() {
            // All four properties are value types, including the Color struct, so the copy shares
            // no state with this instance.
            return new InkPenAttributes(this.InkColor, this.Thickness,this.FitToCurve,this.IgnorePressure);
        }
    }
}
