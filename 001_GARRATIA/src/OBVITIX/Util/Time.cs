/*
 * Holds a time of day as day, hour and minute counts, with add operations that change it in place.
 * Constructors take an hhmm number, separate hours and minutes, or a string in hh:mm or hhmm form;
 * only the two-number constructor and the add methods carry whole days into day. AddHours and
 * AddMinutes change the instance itself and return it, while the static AddHours works on a copy.
 * Format and FormatJP print only hour and minute, so the day count never appears in the text.
 */
using System;

namespace OBVITIX.Util
{
    /// <summary>
    /// 時分データ型
    /// </summary>
    [Serializable()]
    public class Time
    {

        /// <summary>
        /// 日数
        /// </summary>
        private int day;

        /// <summary>
        /// 時間
        /// </summary>
        private int hour;

        /// <summary>
        /// 分
        /// </summary>
        private int minute;

        public int Day
        {
            set { day = value; }
            get { return day; }
        }

        public int Hour
        {
            set { hour = value; }
            get { return hour; }
        }

        public int Minute
        {
            set { minute = value; }
            get { return minute; }
        }

        public Time()
        {
            day = 0;
            hour = 0;
            minute = 0;
        }

        /// <summary>
        /// Timeクラスのコンストラクタ
        /// </summary>
        /// <param name="timeNumber">時刻を数値で表現した値</param>
        public Time(int timeNumber)
        {
            day = 0;
            // e.g. 930 gives hour 9 and minute 30; 2545 gives hour 25, since nothing carries into
            // day here.
            hour = timeNumber / 100;
            minute = timeNumber % 100;
        }

        /// <summary>
        /// Timeクラスのコンストラクタ
        /// </summary>
        /// <param name="h">時</param>
        /// <param name="m">分</param>
        public Time(int h, int m)
        {
            // e.g. h 27 and m 15 give day 1, hour 3, minute 15; minutes are not carried, so m 75
            // stays 75.
            day = h / 24;
            hour = h % 24;
            minute = m;
        }

        /// <summary>
        /// stringを引数とした時刻のコンストラクタ
        /// </summary>
        /// <param name="time">hh:mmまたはhhmmとした文字列引数</param>
        public Time(String time)
        {
            day = 0;
            hour = 0;
            minute = 0;

            // The index must be above 0, so a string that starts with a colon goes to the numeric
            // branch.
            if (time.IndexOf(":")>0)
            {
                // e.g. "9:05" gives hour 9 and minute 5; anything after a second colon is ignored.
                String[] ary = time.Split(new char[] { ':' });
                hour = NumberUtil.IntValue( ary[0] );
                minute = NumberUtil.IntValue(ary[1]);
            }
            else
            {
                int n = NumberUtil.IntValue(time);
                hour = n / 100;
                minute = n % 100;

            }
        }

        /// <summary>
        /// 現在の時刻に指定された時数を加算する。
        /// </summary>
        /// <param name="hours">加算する時間（時単位）</param>
        /// <returns>加算後の時刻</returns>
        public Time AddHours(int hours)
        {
            hour += hours;
            // e.g. hour 22 plus 5 gives 27, so day rises by 1 and hour becomes 3; a negative
            // result is left as it is.
            if (hour >= 24)
            {
                day += hour / 24;
                hour %= 24;
            }
            return this;
        }

        /// <summary>
        /// 現在の時刻に指定された分数を加算する。
        /// </summary>
        /// <param name="minutes">加算する時間（分単位）</param>
        /// <returns>加算後の時刻</returns>
        public Time AddMinutes(int minutes)
        {
            minute += minutes;
            // e.g. 50 plus 75 gives 125, so AddHours(2) is called and minute becomes 5.
            if (minute >= 60)
            {
                int h = minute / 60;
                this.AddHours(h);
                minute %= 60;
            }
            return this;
        }

        /// <summary>
        /// 時刻文字列へ変換する
        /// </summary>
        /// <returns>hh:mmの形式でフォーマットされた文字列</returns>
        public String Format()
        {
            return hour.ToString("00") + ":" + minute.ToString("00");
        }

        /// <summary>
        /// 時刻文字列へ変換する
        /// </summary>
        /// <returns>hh時mm分の形式でフォーマットされた文字列</returns>
        public String FormatJP()
        {
            return hour.ToString("00") + "時" + minute.ToString("00") + "分";
        }

        /// <summary>
        /// 現在時刻
        /// </summary>
        /// <returns>結果</returns>
        public static Time Now()
        {
            DateTime dt = DateTime.Now;
            Time result = new Time(dt.Hour, dt.Minute);
            return result;
        }

        /// <summary>
        /// 時刻計算
        /// </summary>
        /// <param name="t">時刻</param>
        /// <param name="hours">時間</param>
        /// <returns>結果</returns>
        public static Time AddHours(Time t, int hours)
        {
            // The copy takes only hour and minute, so the day count of t is not carried into the
            // result.
            Time result = new Time(t.hour, t.minute);
            return result.AddHours(hours);
        }

    }
}
