/*
 * Rates a password by computing a score from 0 to 100 and mapping it to a PasswordLevel in bands
 * of 20. GetPasswordScore strips whitespace and walks the characters once. On that pass it counts
 * upper-case letters, lower-case letters, digits, other characters, same-class adjacent pairs and
 * repeated characters. It then scans for three-character alphabet and digit runs. The counts are
 * weighted into the score: length and mixed classes add points, while single-class passwords and
 * repeated, adjacent or sequential characters cost points, and the total is clamped.
 * GetPasswordLevel only reads that score, so the band limits can change without touching the
 * scoring.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelleren
{
    /// <summary>
    /// Stateless; both members are static.
    /// </summary>
    public class PasswordLevelKit
    {
        #region 自定义函数
        /// <summary>
        /// 根据得分返回强度等级
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static PasswordLevel GetPasswordLevel(string password)
        {
            // Bands are 0–19 Very_Week, 20–39 Week, 40–59 Good, 60–79 Strong, and 80 and above
            // Very_Strong, so 45 gives Good. A null password throws inside GetPasswordScore at the
            // whitespace regex.
            int nScore = GetPasswordScore(password);
            if (nScore >= 0 && nScore < 20)
                return PasswordLevel.Very_Week;
            if (nScore >= 20 && nScore < 40)
                return PasswordLevel.Week;
            if (nScore >= 40 && nScore < 60)
                return PasswordLevel.Good;
            if (nScore >= 60 && nScore < 80)
                return PasswordLevel.Strong;
            if (nScore >= 80)
                return PasswordLevel.Very_Strong;
            return PasswordLevel.None;

        }

        /// <summary>
        /// 得到密码得分
        /// 规则描述：用一个整型变量nScore表示密码的最终得分，通过验证一系列条件来增加或减少nScore的数值；
        /// 最后，nScore的数值将表现出密码的强弱：
        /// 大于等于0 && 小于20 = 很弱；
        /// 大于等于20 && 小于40 = 弱；
        /// 大于等40 && 小于60 = 好；
        /// 大于等于60 && 小于等于79 = 强；
        /// 大于等于80 = 非常强。
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static int GetPasswordScore(string password)
        {
            //去除所有空格
            password = new Regex("\\s+").Replace(password, "");
            //判断是否为空
            if (password.Length == 0)
                return 0;
            // The lower-cased copy drives the repeat and sequence checks, so 'A' and 'a' count as
            // the same character and "ABC" matches the abc run.
            string passwordLowerCase = password.ToLower();
            //初始化密码分数
            int nScore = 0;
            //密码长度
            int nLength = password.Length;
            //大写字母的数目
            int nUpperCaseCount = 0;
            //小写字母的数目
            int nLowerCaseCount = 0;
            //数字的数目
            int nNumberCount = 0;
            //符号的数目
            int nSymbolCount = 0;
            //中间的数字及符号数目
            int nMiddleSymbolCount = 0;
            //包含的字符类型数目
            int nReqCharCount = 0;
            //重复字符的数目
            int nRepeatCharCount = 0;
            //相连的大写字母数
            int nConUpperCaseCount = 0;
            //相连的小写字母数
            int nConLowerCaseCount = 0;
            //相连的数字数
            int nConNumberCount = 0;
            //字母的顺序数量
            int nSeqOrderCount = 0;
            //数字的顺序数量
            int nSeqNumberCount = 0;
            //上次出现大写字母的位置，若为-1则表示没有上次出现在大写字母
            int nLastUpperCasePos = -1;
            //上次出现小写字母的位置，若为-1则表示没有上次出现在小写字母
            int nLastLowerCasePos = -1;
            //上次出现数字的位置，若为-1则表示没有上次出现在数字
            int nLastNumberPos = -1;
            //检测密码中的字母与数字的顺序情况
            string sAlphabet = "";
            string sNumber = "";
            int nSequenceLength = 3;
            // Each character falls into exactly one class. Letters with no case, such as CJK
            // characters, are neither upper nor lower, so they land in the last branch with the
            // symbols and earn 6 points each.
            for (int n = 0; n < nLength; n++)
            {
                //判断是否为大写字母
                if (char.IsUpper(password[n]))
                {
                    if (nLastUpperCasePos != -1)
                    {
                        // Counts adjacent pairs within a class: "ABC" adds 2, while "AxB" adds 0,
                        // because only upper-case letters update the last upper-case position.
                        if (nLastUpperCasePos + 1 == n)
                            nConUpperCaseCount++;
                    }
                    nLastUpperCasePos = n;
                    nUpperCaseCount++;
                }
                else if (char.IsLower(password[n]))
                {
                    if (nLastLowerCasePos != -1)
                    {
                        if (nLastLowerCasePos + 1 == n)
                            nConLowerCaseCount++;
                    }
                    nLastLowerCasePos = n;
                    nLowerCaseCount++;
                }
                else if (char.IsNumber(password[n]))
                {
                    // Digits and symbols count as middle characters unless they are the first or
                    // last character.
                    if (n > 0 && n < nLength - 1)
                    {
                        nMiddleSymbolCount++;
                    }
                    if (nLastNumberPos != -1)
                    {
                        if (nLastNumberPos + 1 == n)
                            nConNumberCount++;
                    }
                    nLastNumberPos = n;
                    nNumberCount++;
                }
                else
                {
                    if (n > 0 && n < nLength - 1)
                    {
                        nMiddleSymbolCount++;
                    }
                    nSymbolCount++;
                }
                //判断是否有重复字符
                for (int nInner = 0; nInner < nLength; nInner++)
                {
                    // Every ordered pair of equal positions is counted, so a character that occurs
                    // k times adds k·(k−1): "aa" gives 2 and "aaa" gives 6, each costing one
                    // point.
                    if (n != nInner && passwordLowerCase[n].Equals(passwordLowerCase[nInner]))
                    {
                        nRepeatCharCount++;
                    }
                }
            }
            //添加字母和数据的字符串
            sAlphabet = "abcdefghijklmnopqrstuvwxyz";
            sNumber = "01234567890";

            // 24 windows, abc through xyz, each matched forwards or reversed and counted once
            // however often it appears.
            for (int n = 0; n <= sAlphabet.Length - nSequenceLength; n++)
            {
                string sSub = sAlphabet.Substring(n, nSequenceLength);
                char[] sCharArray = sSub.ToCharArray();
                Array.Reverse(sCharArray);
                if (passwordLowerCase.IndexOf(sSub) != -1 || passwordLowerCase.IndexOf(new string(sCharArray)) != -1)
                {
                    nSeqOrderCount++;
                }
            }

            //添加数据的顺序数目
            for (int nCount = 0; nCount <= sNumber.Length - nSequenceLength; nCount++)
            {
                // The digit string gives 9 windows, 012 through 890, also matched reversed.
                string sSub = sNumber.Substring(nCount, nSequenceLength);
                char[] sCharArray = sSub.ToCharArray();
                Array.Reverse(sCharArray);
                if (passwordLowerCase.IndexOf(sSub) != -1 || passwordLowerCase.IndexOf(new string(sCharArray)) != -1)
                {
                    nSeqNumberCount++;
                }
            }

            #region 开始确定密码得分

            //密码得分的公式：
            //Password_Score=4*PasswordLength+2*(Upper-Count)+2*(Lower-Count)+4*(Number-Count)+6*(Symbol-Count)+2*(Middel-Symbol)-2*(RepeatCharCount)-2*(ConsecutiveUppers)-2*(ConsecutiveLowers)-2*(ConsecutiveNumbers)-3*(SeqAlphabets)-3*(SeqNumbers)-3*(SeqSymbols)+4*PasswordType

            //一、给密码总长度加分，总长度的系数是4
            nScore += nLength * 4;
            //二、根据大小写字母、数字、符号的数量给密码加上相应的分数，其系数分别为2,2,4,6。符号的数量指考虑中间的数量，系数是2
            nScore += nUpperCaseCount * 2;
            nScore += nLowerCaseCount * 2;
            nScore += nNumberCount * 4;
            nScore += nSymbolCount * 6;
            // Example "Ab1!": length 16, upper 2, lower 2, digit 4, symbol 6, and 2 for the middle
            // '1', which makes 32. There are no repeats, adjacent pairs or runs, and with 4
            // characters no class bonus applies, so the score is 32, Week.
            nScore += nMiddleSymbolCount * 2;
            //结合密码总长度要求，允许密密码包含的类型数1-4
            if (nUpperCaseCount > 0)
                nReqCharCount++;
            if (nLowerCaseCount > 0)
                nReqCharCount++;
            if (nNumberCount > 0)
                nReqCharCount++;
            if (nSymbolCount > 0)
                nReqCharCount++;
            // The mixed-class bonus needs at least 8 characters and at least 3 classes: 3 classes
            // add 8 and 4 classes add 10.
            if (nLength >= 8 && nReqCharCount >= 3)
                nScore += (nReqCharCount + 1) * 2;
            //检测是否存在减分项
            //仅仅使用字母则扣除数字的得分
            if ((nLowerCaseCount > 0 || nUpperCaseCount > 0) && nSymbolCount == 0 && nNumberCount == 0)
                nScore -= nLength;
            //仅仅使用数字则扣除字母的得分
            if (nLowerCaseCount == 0 && nUpperCaseCount == 0 && nSymbolCount == 0 && nNumberCount > 0)
                nScore -= nLength;
            //减去重复字符串的数目
            nScore -= nRepeatCharCount;
            //减去相连大小写的数量
            nScore -= nConUpperCaseCount * 2;
            // Each adjacent same-class pair costs 2, and each distinct run found costs 3 below.
            nScore -= nConLowerCaseCount * 2;
            nScore -= nConNumberCount * 2;
            //减去字母与数字的顺序数量
            nScore -= nSeqOrderCount * 3;
            nScore -= nSeqNumberCount * 3;
            //对分数的最后处理，范围在0~100之间
            if (nScore < 0)
                nScore = 0;
            // Clamping keeps the result within 0–100, so long, varied passwords stop at 100 and
            // heavy deductions stop at 0.
            if (nScore > 100)
                nScore = 100;
            // For "abc": 12 for length plus 6 for lower case, minus 3 for letters only, minus 4
            // for two consecutive pairs, minus 3 for the sequence, giving 8, Very_Week.
            return nScore;

            #endregion

        }

        #endregion
    }
}
