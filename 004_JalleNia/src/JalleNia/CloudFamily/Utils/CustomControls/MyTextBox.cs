/*
 * Provides a WinForms text box that limits typing either to numbers of a chosen sign and kind or,
 * in character mode, to text kept behind a fixed prefix. It also provides a min–max pair with a
 * designer converter, and an empty user control. The properties set one another through the
 * IsNumber setter: sign, kind, range, zero removal and decimal count switch the box to number
 * mode, while a non-blank prefix switches it to character mode, so the last one set wins. Keys are
 * filtered in OnKeyPress, and each text change is checked in OnTextChanged, which puts back the
 * last text that passed. OnGotFocus keeps the focus-time text, and OnLeave uses it and does the
 * final number cleanup.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Globalization;
using System.ComponentModel.Design.Serialization;

namespace JalleNia.CloudFamily.Utils.CustomControls
{
    /// <summary>
    /// 自定义文本输入框
    /// </summary>
    public class MyTextBox : System.Windows.Forms.TextBox
    {
        /// <summary>
        /// 匹配所有
        /// </summary>
        private string regexAll = @"(-)?[0-9].?[0-9]*$";
        /// <summary>
        /// 匹配整数
        /// </summary>
        private string regexInt = @"^[-+]?[0-9]*$";
        /// <summary>
        /// 匹配正数
        /// </summary>
        private string regexMoreThan  =@"^[1-9]?[0-9].?[0-9]*$";
        /// <summary>
        /// 匹配正的整数
        /// </summary>
        private string regexIntMoreThan =@"^[1-9]?[0-9]*$";
        /// <summary>
        /// 匹配负数
        /// </summary>
        private string regexLessThan =@"^-[1-9]?[0-9].?[0-9]*$";
        /// <summary>
        /// 匹配负整数
        /// </summary>
        private string regexIntLessThan =@"^-[1-9]?[0-9]*$";
        /// <summary>
        /// 记住上一次有意义的输入值
        /// </summary>
        private string oldRegex = "";

        /// <summary>
        /// 记录上一次输入是否符合匹配规则
        /// </summary>
        private bool runOrNot = true;
        /// <summary>
        /// 在输入字符切换时判断输入方式
        /// </summary>
        private bool imeModeSwitch = true;
        /// <summary>
        /// 在改变输入内容时，记录原始数据
        /// </summary>
        private string oldString = "";
        /// <summary>
        /// 输入字符限定类型
        /// </summary>
        private InputSelection isNumber;
        /// <summary>
        /// 输入符号限制类型
        /// </summary>
        private SymbolSelect isPositive = SymbolSelect.none;
        /// <summary>
        /// 输入数字限制类型
        /// </summary>
        private NumberType isInt = NumberType.none;
        /// <summary>
        /// 输入数字值区间
        /// </summary>
        private MostValue mostValue = new MostValue(0, 0);
        /// <summary>
        /// 输入字符前缀
        /// </summary>
        private string prefix = "";
        /// <summary>
        /// 是否可为空
        /// </summary>
        private bool isEmpty = true;
        /// <summary>
        /// 是否自动清除多余的0
        /// </summary>
        private bool isRemoveZero = false;
        /// <summary>
        /// 设置小数点后的有效位数，从0开始
        /// </summary>
        private int efficacious = -1;
        /// <summary>
        /// 在推开之前，检查内容是否为空，如果为空就还原
        /// </summary>
        private bool isRecord = false;
        /// <summary>
        /// 程序赋值flag
        /// </summary>
        private bool isProgramInput = false;
        /// <summary>
        /// 是否可以输入算术符号"+"
        /// </summary>
        private bool isInputPlus = false;
        /// <summary>
        /// 是否可以输入算术符号"-"
        /// </summary>
        private bool isInputMinus = true;
        /// <summary>
        /// 数字后面保留几位
        /// </summary>
        private int decimalPlaces = -1;
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Public Property
        /// <summary>
        /// 在更改TextBox.Text之前的值，可在TextChanged事件中调用，为了获取修改后值的数据
        /// </summary>
        public string OldValue
        {
            // Returns the text captured when the box last got focus, so within a TextChanged
            // handler it is the text from before the whole edit, not from before the latest
            // keystroke.
            get { return oldString; }
        }
        /// <summary>
        /// 获取或设置输入字符限定类型
        /// </summary>
        [Category("数据设置"), Description("是否只输入数字")]
        public InputSelection IsNumber
        {
            get { return isNumber; }
            set 
            { 
                isNumber = value;
                // Character mode clears sign and kind, zeroes both range bounds so MinMaxTest
                // stops colouring, turns off zero removal and gives the IME back. Number mode
                // disables the IME and drops any prefix.
                if (isNumber == InputSelection.character)
                {
                    isPositive = SymbolSelect.none;
                    isInt = NumberType.none;
                    mostValue.Maximum = 0;
                    mostValue.Minimal = 0;
                    this.ImeMode = ImeMode.NoControl;
                    isRemoveZero = false;
                }
                else
                {
                    this.ImeMode = ImeMode.Disable;
                    prefix = "";
                }                
            }
        }
        /// <summary>
        /// 获取或设置输入数字的正负值
        /// </summary>
        [Category("数据设置"), DefaultValue("none"), Description("是正数还是负数")]
        public SymbolSelect IsPositive
        {
            get { return isPositive; }
            set
            {
                isPositive = value;
                if (isPositive != SymbolSelect.none)
                {
                    // Going through the IsNumber property rather than the field runs its side
                    // effects (IME off, prefix cleared). Setting the sign back to none leaves the
                    // mode as it is.
                    IsNumber = InputSelection.number;
                }
            }
        }
        /// <summary>
        /// 获取或设置输入数字的整型和Double型
        /// </summary>
        [Category("数据设置"), DefaultValue("none"), Description("是整型还是小数")]
        public NumberType IsInt
        {
            get { return isInt; }
            set
            {
                isInt = value;
                // Integer or doubles forces number mode. Any kind other than doubles also resets
                // the decimal count to -1, so setting Efficacious and then IsInt to integer
                // discards that count.
                if (isInt != NumberType.none)
                {
                    IsNumber = InputSelection.number;
                }
                if (isInt != NumberType.doubles)
                {
                    efficacious = -1;
                }
            }
        }
        /// <summary>
        /// 获取或设置输入数字的取值范围
        /// </summary>
        [Category("数据设置"), Description("设置最小值-最大值"), RefreshProperties(RefreshProperties.All)]
        public MostValue MostValue
        {
            get { return mostValue; }
            set 
            {
                mostValue = value;
                // A range of 0,0 means no range. Any non-zero bound clears the prefix and forces
                // number mode.
                if (mostValue.Maximum!=0 || mostValue.Minimal!=0)
                {
                    prefix = "";
                    IsNumber = InputSelection.number;
                } 
            }
        }
        /// <summary>
        /// 获取或设置小数精确的位数
        /// </summary>
        [Category("数据设置"), Description("设置保留小数点位数"), RefreshProperties(RefreshProperties.All)]
        public int DecimalPlaces
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }

        /// <summary>
        /// 设置前缀字符
        /// </summary>
        [Category("数据设置"), Description("设置前缀"), RefreshProperties(RefreshProperties.All)]
        public string Prefix
        {
            get { return prefix; }
            set 
            { 
                prefix = value;
                // A null or whitespace-only prefix is stored but changes nothing else.
                if (prefix != null)
                {
                    if (prefix.Trim() != "")
                    {
                        IsNumber = InputSelection.character;
                        // Zeroes the bounds on the stored MostValue object itself, so a caller
                        // holding that same instance sees both bounds become 0.
                        mostValue.Maximum = 0;
                        mostValue.Minimal = 0;
                        // Writing the prefix into Text raises OnTextChanged, which in character
                        // mode now finds the text starting with the prefix.
                        this.Text = prefix;
                    }                   
                }               
            }
        }
        /// <summary>
        /// 获取或设置是否可为空
        /// </summary>
        [Category("数据设置"), Description("是否可为空")]
        public bool IsEmpty
        {
            get { return isEmpty; }
            set { isEmpty = value; }
        }
        /// <summary>
        /// 获取或设置是否自动清除多余的0
        /// </summary>
        [Category("数据设置"), Description("是否自动清除多余的0，只在设置为数字时有效")]
        public bool IsRemoveZero
        {
            get { return isRemoveZero; }
            set
            {
                isRemoveZero = value;
                if (isRemoveZero)
                {
                    // Turning zero removal on forces number mode; turning it off leaves the mode
                    // unchanged.
                    if (IsNumber != InputSelection.number)
                    {
                        IsNumber = InputSelection.number;
                    }
                }
            }
        }
        /// <summary>
        /// 设置小数点后的有效位数，只在设置为double时有效
        /// </summary>
        [Category("数据设置"), Description("设置小数点后的位数，只在设置为double时有效")]
        public int Efficacious
        {
            get { return efficacious; }
            set
            {
                efficacious = value;
                // The field is stored before IsInt is set to doubles, and because that setter only
                // resets the count for kinds other than doubles, a value such as 2 survives.
                if (efficacious >= 0)
                {
                    if (isInt != NumberType.doubles)
                    {
                        IsInt = NumberType.doubles;
                    }
                }
            }
        }
        /// <summary>
        /// 获取设置输入框消失焦点时，如果内容为空，是否还原之前的内容
        /// </summary>
        [Category("数据设置"), Description("检查在光标离开后，如果内容为空，是否恢复原来内容")]
        public bool IsRecord
        {
            get
            {
                return isRecord;
            }
            set
            {
                isRecord = value;
            }
        }
        /// <summary>
        /// 是否允许输入算术符号'+'
        /// </summary>
        [Category("数据设置"), Description("是否可以输入算术符号'+'")]
        public bool IsInputPlus
        {
            get => isInputPlus;
            set => isInputPlus = value;
        }
        /// <summary>
        /// 是否允许输入算术符号'-'
        /// </summary>
        [Category("数据设置"), Description("是否可以输入算术符号'-'")]
        public bool IsInputMinus
        {
            get => isInputMinus;
            set => isInputMinus = value;
        }
        #endregion

        #region 继承方法
        /// <summary>
        /// 获得焦点事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // This is the text OnLeave restores when IsRecord is on and the box was left blank,
            // and the value OldValue reports.
            oldString = this.Text;
        }
        /// <summary>
        /// 失去焦点事件
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            // When IsRecord is on, IsEmpty is never consulted: blank text is silently replaced by
            // the focus-time text.
            if (IsRecord)
            {
                if (this.Text.Trim() == "")
                {
                    this.Text = oldString;
                }
            }
            else
            {
                if (!IsEmpty)
                {
                    if (this.Text.Trim() == "")
                    {
                        // The warning and refocus do not cancel the leave; the number cleanup and
                        // base.OnLeave below still run.
                        MessageBox.Show("数据不能为空值。", "提示", MessageBoxButtons.OK,
                             MessageBoxIcon.Asterisk);
                        this.Focus();
                    }
                }
            }
            if (IsNumber == InputSelection.number && this.Text.Trim() != "")
            {
                // A lone "+", "-" or "." cannot be parsed, so it is cleared on leave even if
                // IsRecord has just restored something else.
                if (this.Text.Length == 1)
                {
                    if (this.Text == "+" || this.Text == "-" || this.Text == ".")
                    {
                        this.Text = "";
                        this.Focus();
                    }
                }
                if (IsRemoveZero)
                {
                    // Each Text assignment in this block raises OnTextChanged, so the result goes
                    // through the overflow and pattern checks again.
                    this.Text = StringTools.RemoveZero(this.Text);
                     
                }
                if (IsInt == NumberType.doubles)
                {
                    if (efficacious >= 0)
                    {
                        // Runs only for doubles with a non-negative decimal count, after zero
                        // removal, so the count applies to the already-trimmed text.
                        this.Text = StringTools.CutOffEfficacious(this.Text, efficacious);
                    }
                }
            }
            base.OnLeave(e);
            
        }
        
        /// <summary>
        /// 键按下判断
        /// </summary>
        /// <param name="e"></param>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Cleared first so a flag left from an earlier call cannot make OnTextChanged skip a
            // real edit.
            isProgramInput = false;
            #region 输入正负小数整数数字限制
            if (isNumber == InputSelection.number)
            {
                // In number mode letters are swallowed; digits and other symbols pass here and are
                // left to the pattern check.
                if (StringTools.IsAlphabet(e.KeyChar))
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
                // A second dot is swallowed. The Contains check looks at the whole text, not at
                // the caret position.
                if (e.KeyChar=='.' && this.Text.Contains("."))
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
            }
            #endregion
            // The sign rules apply in both modes. With the defaults, '+' is always blocked and '-'
            // is accepted only while no '-' is present, e.g. with text "-5" a further '-' is
            // swallowed.
            if (!isInputPlus)
            {
                if (e.KeyChar == '+')
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
            }
            else
            {
                if (e.KeyChar == '+' && this.Text.Contains("+"))
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
            }
            if (!isInputMinus)
            {
                if (e.KeyChar == '-')
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
            }
            else
            {
                if (e.KeyChar == '-' && this.Text.Contains("-"))
                {
                    isProgramInput = true;
                    e.Handled = true;
                }
            }
            // The flag stays set while base.OnKeyPress raises KeyPress, so a handler that changes
            // Text for a swallowed key skips validation. It is then cleared.
            base.OnKeyPress(e);
            isProgramInput = false;
        }
        /// <summary>
        /// 内容改变判断
        /// </summary>
        /// <param name="e"></param>
        protected override void OnTextChanged(EventArgs e)
        {
            // OnKeyPress sets this flag only while it handles a suppressed key and clears it before
            // returning. A TextChanged raised while it is set clears the flag, selects all text and
            // returns. Validation and the base handler are skipped for that one change.
            if (isProgramInput)
            {
                isProgramInput = false;
                this.SelectAll();
                return;
            }
            #region 判断输入值是否超出积分大小,防止溢出
            if (isNumber == InputSelection.number && this.Text != null)
            {
                try
                {
                    // 需要判断数据类型溢出
                    if (Convert.ToDouble(this.Text.Trim()) > int.MaxValue ||
                        Convert.ToDouble(this.Text.Trim()) < -int.MaxValue)
                    {
                        // Putting back the last matching text re-enters OnTextChanged, which
                        // validates it. The outer call returns without raising TextChanged for the
                        // rejected value, so typing "3000000000" leaves handlers seeing only the
                        // restored text.
                        this.Text = oldRegex;
                        this.SelectAll();
                        return;
                    }
                    // 限制有效位数
                    if (isInt == NumberType.doubles)
                    {
                        // The decimal limit is checked on every change while DecimalPlaces limits
                        // the number as it is typed, whereas Efficacious is applied only on leave.
                        if (decimalPlaces > 0)
                        {
                            string txt = this.Text.Trim();
                            var index = txt.IndexOf('.');
                            // Requires a dot that is neither first nor last. For example, with
                            // DecimalPlaces 2, "1.234" has its dot at index 1 and 5-1-1 = 3 digits
                            // after it, which is more than 2, so it is cut; "1." is left alone.
                            if (index > 0 && index < txt.Length - 1)
                            {
                                if (txt.Length - 1 - index > decimalPlaces)
                                {
                                    this.Text = StringTools.CutOffEfficacious(txt, decimalPlaces);
                                    // The assignment has already re-entered OnTextChanged with the
                                    // cut text, so this call stops here.
                                    return;
                                }
                            }
                        }
                    }

                }
                catch (Exception)
                {
                    // Empty text or a lone sign or dot is still being typed: it is kept and
                    // raised, and OnLeave deals with it. Other text that does not parse is left
                    // to the pattern check below.
                    if (this.Text.Trim().Trim('+', '-', '.') == "")
                    {
                        base.OnTextChanged(e);
                        return;
                    }
                }

            }
            #endregion
            // Handlers are raised before the pattern check, so they may see text that is replaced
            // just below; the replacement then raises TextChanged again with the restored text.
            base.OnTextChanged(e);
            if (isNumber == InputSelection.number && this.Text != null)
            {
                // The pattern is chosen from IsInt and IsPositive and is rebuilt on each change.
                Regex r = GetRegexByNumberType();
                // A match becomes the new fallback. A failure puts back the previous match, which
                // starts as empty text, so an invalid first entry leaves the box empty. For
                // example, a positive integer box showing "12" that gets '-' typed at the front
                // becomes "-12", fails ^[1-9]?[0-9]*$, and goes back to "12".
                if (r.IsMatch(this.Text))
                {
                    oldRegex = this.Text;
                    // runOrNot records whether the latest change matched.
                    runOrNot = true;
                }
                else
                {
                    this.Text = oldRegex;
                    runOrNot = false;
                }
                // Range checking only colours the text; out-of-range values are kept.
                MinMaxTest();
            }
            else if (isNumber == InputSelection.character && this.Text != null)
            {
                if (this.Text != null && prefix != null)
                {
                    // Only text longer than the prefix is fixed. For example, with prefix "No." a
                    // pasted "abcd" becomes "No.abcd", while a lone "a" is left as it is.
                    if (this.Text.Length > prefix.Length)
                    {
                        if (this.Text.Substring(0, prefix.Length) != prefix)
                        {
                            // imeModeSwitch records whether the last check had to add the prefix
                            // (false) or found it already in place (true).
                            if (imeModeSwitch)
                            {
                                imeModeSwitch = false;
                            }
                            // The assignment re-enters OnTextChanged, where the text now starts
                            // with the prefix and is accepted.
                            this.Text = prefix + this.Text;
                        }
                        else
                        {
                            imeModeSwitch = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，则为 true；否则为 false</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing from code and when it was created;
            // base cleanup always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Private Method
        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// 根据小数范围获取小数点后的 “0”
        /// </summary>
        /// <returns></returns>
        private string GetDot()
        {
            string result = ".";
            // A negative count gives empty text, 0 gives a bare ".", and 1 gives ".0" from the
            // first loop pass.
            if (decimalPlaces < 0)
            {
                return string.Empty;
            }
            else if (decimalPlaces == 0)
            {
                return result;
            }
            else
            {
                for (int iLoop = 0; iLoop < decimalPlaces; iLoop++)
                {
                    if (iLoop == 0)
                    {
                        result += "0";
                    }
                    else
                    {
                        result += ".";
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// 根据数字类型选择不同的匹配正则表达式
        /// </summary>
        /// <returns></returns>
        private Regex GetRegexByNumberType()
        {
            Regex r = null;
            // Doubles and none share the decimal patterns; integer uses the whole-number patterns.
            if (isInt == NumberType.doubles || isInt == NumberType.none)
            {
                if (isPositive == SymbolSelect.positive)
                {
                    r = new Regex(regexMoreThan);
                }
                else if (SymbolSelect.negative == isPositive)
                {
                    r = new Regex(regexLessThan);
                }
                else if (isPositive == SymbolSelect.none)
                {
                    r = new Regex(regexAll);
                }
            }
            else if (isInt == NumberType.integer)
            {
                if (isPositive == SymbolSelect.positive)
                {
                    r = new Regex(regexIntMoreThan);
                }
                else if (SymbolSelect.negative == isPositive)
                {
                    r = new Regex(regexIntLessThan);
                }
                else if (isPositive == SymbolSelect.none)
                {
                    r = new Regex(regexInt);
                }
            }
            return r;
        }
        /// <summary>
        /// 判断输入的值是否介入预先设计值周围
        /// </summary>
        private void MinMaxTest()
        {
            // A 0,0 range means no check. Text that does not parse, such as a lone "-", leaves the
            // colour as it was.
            if (mostValue.Maximum != 0 || mostValue.Minimal != 0)
            {
                try
                {
                    double val = Convert.ToDouble(this.Text.Trim());
                    // Bounds are inclusive. For example, with 1,10 the value 10 stays black and
                    // 10.5 turns red.
                    if (val > mostValue.Maximum || val < mostValue.Minimal)
                    {
                        this.ForeColor = Color.Red;
                    }
                    else
                    {
                        this.ForeColor = Color.Black;
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        #endregion
    }

    #region Custom Convert
    /// <summary>
    /// 输入数值的取值区间
    /// </summary>
    [TypeConverter(typeof(MostValueConverter))]
    [RefreshProperties(RefreshProperties.All)]
    public class MostValue
    {
        /// <summary>
        /// 要输入数据的最小值
        /// </summary>
        private double min;
        /// <summary>
        /// 要输入数据的最大值
        /// </summary>
        private double max;
        /// <summary>
        /// 构造1
        /// </summary>
        public MostValue()
        {
            // The default of 0,0 is the value MyTextBox treats as no range.
            min = 0;
            max = 0;
        }
        /// <summary>
        /// 构造2
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public MostValue(double min, double max)
        {
            // Stores the bounds as given, without reordering them.
            this.min = min;
            this.max = max;
        }
        /// <summary>
        /// 获取或设置最小值
        /// </summary>
        public double Minimal
        {
            get { return min; }
            set { min = value; }
        }
        /// <summary>
        /// 获取或设置最大值
        /// </summary>
        public double Maximum
        {
            get { return max; }
            set { max = value; }
        }
        /// <summary>
        /// 判断是否在区间内
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Test(double value)
        {
            // A reversed pair, such as 5,1, accepts every value.
            if (Minimal > Maximum) return true;
            // A pair that is 0,0 within a 1e-9 tolerance accepts every value. Otherwise both ends
            // are inclusive: with 1,10, Test(10) is true and Test(10.5) is false.
            if (Math.Abs(Maximum - Minimal) < 1e-9 && Math.Abs(Maximum) < 1e-9) return true;
            return value >= min && value <= max;
        }
    }
    /// <summary>
    /// 实现MostValue类型与字符串的相互转换
    /// </summary>
    public class MostValueConverter : TypeConverter
    {
        /// <summary>
        /// 重载实例化类型方式
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Accepting strings lets the property grid edit the range as typed text.
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }
        /// <summary>
        /// 判断变换类型，可以从原来类型变换成其它什么类型 
        /// </summary>
        /// <param name="context"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string)) return true;
            // InstanceDescriptor support lets the designer write the value into generated code as
            // a constructor call.
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }
        /// <summary>
        /// 进行类型转换
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            object value, Type destinationType)
        {
            string retStr = "";
            if (destinationType == typeof(string))
            {
                MostValue customMv = (MostValue)value;
                // Uses the current culture's number format. For example, Minimal 0.5 and Maximum
                // 10 give "0.5,10".
                retStr = customMv.Minimal.ToString() + "," + customMv.Maximum.ToString();
                return retStr;
            }
            else if (destinationType == typeof(InstanceDescriptor))
            {
                // Points the designer at the two-double constructor, so generated code is new
                // MostValue(min, max) with Minimal and then Maximum.
                ConstructorInfo ci = typeof(MostValue).GetConstructor(
                    new Type[] { typeof(double), typeof(double) });
                MostValue customMv = (MostValue)value;
                return new InstanceDescriptor(ci, new object[] { customMv.Minimal, customMv.Maximum });
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
        /// <summary>
        /// 进行类型转换
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string[] strVal = ((string)value).Split(new char[] { ',' });
                if (strVal.GetLength(0) != 2)
                {
                    throw new ArgumentException("值只能传两个，中间使用逗号分割！");
                }
                MostValue customMv = new MostValue();
                customMv.Minimal = Convert.ToDouble(strVal[0]);
                customMv.Maximum = Convert.ToDouble(strVal[1]);
                return customMv;
            }
            // Types other than string go to the base converter.
            return base.ConvertFrom(context, culture, value);
        }
    }
    /// <summary>
    /// 自定义Loop输入框
    /// </summary>
    public  class MyLoopNumber : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public MyLoopNumber()
        {
            // Sets only designer layout: font-based auto-scaling and a 160 by 100 size, with no
            // child controls.
            InitializeComponent();
        }

        #region overlay
        /// <summary>
        /// 清理所有正在使用的资源
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，则为 true；否则为 false</param>
        protected override void Dispose(bool disposing)
        {
            // The container is disposed only when disposing from code and when it exists; base
            // cleanup always runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Initial code
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MyLoopNumber
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MyLoopNumber";
            this.Size = new System.Drawing.Size(160, 100);
            this.ResumeLayout(false);

        }
        #endregion
    }
    #endregion
}
