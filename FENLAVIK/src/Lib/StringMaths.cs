/*
 * Turns a short text such as "+5", "-10%", "*2", "/4" or "=7" into one operator and a float
 * operand, then applies that pair to a value in ApplyOp. Valid reports whether parsing produced an
 * operation, and Cancel clears it so ApplyOp hands back its input unchanged.
 */
using System;
using System.Linq;

namespace FENLAVIK.Lib
{
    public class StringMaths
    {
        /// <summary>
        /// Empty marks text that could not be parsed or was cancelled; ApplyOp treats it as "no
        /// change".
        /// </summary>
        private enum MathOperation
        {
            Empty,
            Add,
            Subtract,
            Multiply,
            Divide,
            Constant,
        }

        float operand;
        MathOperation operation;

        public bool Valid
        {
            get
            {
                return operation != MathOperation.Empty;
            }
        }
        private MathOperation GetOp(String raw)
        {
            // A lone sign such as "+" has no operand, so it counts as Empty; "12" is Empty too,
            // because '1' is not an operator.
            if (raw.Length <= 1)
                return MathOperation.Empty;

            switch (raw.ToCharArray()[0])
            {
                case '+':
                    return MathOperation.Add;
                case '-':
                    return MathOperation.Subtract;
                case '*':
                    return MathOperation.Multiply;
                case '/':
                    return MathOperation.Divide;
                case '=':
                    return MathOperation.Constant;
                default:
                    return MathOperation.Empty;
            }
        }
        /// <summary>
        /// A percentage only makes sense as a relative change: "+10%" becomes multiply by 1.1 and
        /// "-25%" becomes multiply by 0.75; any other operator followed by % becomes Empty.
        /// </summary>
        private void ProcessPercentageReq()
        {
            switch (operation)
            {
                case MathOperation.Add:
                    operand = 1f + operand / 100f;
                    operation = MathOperation.Multiply;
                    break;
                case MathOperation.Subtract:
                    operand = 1f - operand / 100f;
                    operation = MathOperation.Multiply;
                    break;
                default:
                    operation = MathOperation.Empty;
                    break;
            }
        }

        public StringMaths(string raw)
        {
            raw = raw.Trim();
            operation = GetOp(raw);

            if (operation != MathOperation.Empty)
            {
                // Drops the operator character; float.TryParse then reads the rest using the
                // current culture's number format.
                raw = raw.Substring(1);

                if (raw.Contains('%'))
                {
                    raw = raw.Replace("%", "");
                    if (!float.TryParse(raw, out operand))
                        operation = MathOperation.Empty;
                    // Runs even after a failed parse, in which case the operation is already Empty
                    // and stays Empty.
                    ProcessPercentageReq();
                }
                else
                {
                    if (!float.TryParse(raw, out operand))
                        operation = MathOperation.Empty;
                }
            }
        }
        public void Cancel()
        {
            operation = MathOperation.Empty;
        }
        /// <summary>
        /// Example: "+10%" applied to 50 gives 1.1 * 50 = 55; "=3" gives 3 whatever the input.
        /// </summary>
        public float ApplyOp(float original)
        {
            switch (operation)
            {
                case MathOperation.Empty:
                    return original;
                case MathOperation.Add:
                    return operand + original;
                case MathOperation.Subtract:
                    return original - operand;
                case MathOperation.Multiply:
                    return operand * original;
                case MathOperation.Divide:
                    return original / operand;
                case MathOperation.Constant:
                    return operand;
                default:
                    return original;
            }
        }
    }
}
