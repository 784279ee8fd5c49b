/*
 * Tracks, for each calendar day in a fixed range of years, whether a challenge was completed and
 * how many attempts and free attempts were used. Completion is kept as one bit per day in a byte
 * array. That array is Base64-encoded into EconomyService user data under "GCChallengeCompleted"
 * and rewritten on every change. Attempt counters live in a DayChallenge array that is read from
 * and written to a binary file in Application.persistentDataPath, and they change only in memory
 * until Save is called. Setup must run first on the shared Instance, because it fixes StartYear
 * and HowManyYears, which both index schemes use to reject dates outside the range.
 */
using UnityEngine;
using System;
using EldeTo;
using EldeTo.Economy;
using System.IO;

namespace EldeTo
{
    public class ChallengeManager
    {
        public int HowManyYears { get; private set; }
        public int StartYear { get; private set; }

        /// <summary>
        /// Completion bitset of 48 bytes (384 bits) per year, enough for day-of-year 1 to 366; bit
        /// b of byte i marks one day.
        /// </summary>
        private byte[] bytes;

        private static ChallengeManager instance = null;

        /// <summary>
        /// One day's attempt record, stored as 3 bytes: a ushort followed by a byte.
        /// </summary>
        public struct DayChallenge
        {
            public ushort AttemptCount;
            public byte FreeAttempts;


            /// <summary>
            /// Field order must match Read, since records sit back to back in the file with no
            /// header.
            /// </summary>
            public void Save( BinaryWriter writer)
            {
                writer.Write(AttemptCount);
                writer.Write(FreeAttempts);
            }
            public static DayChallenge Read(BinaryReader reader)
            {
               DayChallenge result = new DayChallenge()
                {
                    AttemptCount = reader.ReadUInt16(),
                    FreeAttempts = reader.ReadByte(),
                };

                return result;
            }
        }

        /// <summary>
        /// Attempt records with 370 slots per year, addressed by ToDataIndex; null until Setup
        /// runs.
        /// </summary>
        DayChallenge[] dayData = null;

        private ChallengeManager()
        {
            bytes = null;
            HowManyYears = 0;
        }

        /// <summary>
        /// Created lazily on first access; the constructor leaves the manager empty until Setup is
        /// called.
        /// </summary>
        public static ChallengeManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new ChallengeManager();

                return instance;
            }
        }

        /// <summary>
        /// Order matters here: InitChallengeData writes the zero-filled dayData to a new file only
        /// when none exists, and LoadChallengeData then overwrites the array from the file. For
        /// example, Setup(2020, 3) allocates 1110 records and a 144-byte bitset.
        /// </summary>
        public void Setup(int startYear, int howManyYears)
        {
            StartYear = startYear;
            HowManyYears = howManyYears;

            dayData = new DayChallenge[(HowManyYears * 370)];

            InitChallengeData();
            LoadChallengeData();

            if (!EconomyService.HasUserData("GCChallengeCompleted"))
            {
                // 12*32/8 gives 48 bytes per year, the same size GetData pads to.
                bytes = new byte[(howManyYears * 12 * 32 /8)];
                for (var i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = 0;
                }

                //초기화한 데이터를 저장한다.
                SetData();
            }
            else
            {
                GetData();
            }
        }
        private void SetData()
        {
            EconomyService.SetUserData("GCChallengeCompleted", Convert.ToBase64String(bytes));
        }
        /// <summary>
        /// Replaces the in-memory bitset with the stored copy. A stored array shorter than
        /// HowManyYears*48 bytes is copied into a zero-filled array of that size so indexes for
        /// added years stay in range, while a longer one is kept as it is.
        /// </summary>
        private void GetData()
        {
            bytes = Convert.FromBase64String(EconomyService.GetUserDataString("GCChallengeCompleted", string.Empty));

            //무조건 베이스 블럭, 뒤에 덧대어 지는 형태로만 사용한다.
            //그리고 사용후에 이 배열이 더 큰 뷸륨형식의 경우는 저장하지 않고 ArrayResize개념으로 처리한다.

            //새로는 생길수, 있지만 정리가 되는 경우는 못했기 때문에 일단은 대어지는 형태로 변경한다.
            if (bytes.Length < HowManyYears * (48) )
            {
                var temp = new byte[(HowManyYears * (48))];
                for (var i = 0; i < temp.Length; i++)
                {
                    temp[i] = 0;
                }
                for (var i = 0; i < bytes.Length; i++)
                {
                    temp[i] = bytes[i];
                }

                bytes = temp;
            }

        }
        /// <summary>
        /// Gives the byte index of a date in the bitset, or -1 outside StartYear to
        /// StartYear+HowManyYears-1. Example: with StartYear 2020, 1 March 2021 (DayOfYear 60)
        /// gives 1*48 + 59/8 = 55, and ToBit gives 59%8 = 3.
        /// </summary>
        private int ToIndex(System.DateTime dateTime)
        {
            int year       =  dateTime.Year;

            if (year < StartYear || year >= (StartYear + HowManyYears))
                return -1;

            int fromYear   = (year - StartYear) * (12*4);
            int fromDayOfYear = (dateTime.DayOfYear - 1) / 8;
            int result = (fromYear + fromDayOfYear);
            return result;
        }
        private int ToBit(System.DateTime dateTime)
        {
            int dayOfYear = dateTime.DayOfYear - 1;
            int result = (dayOfYear) % 8;

            return result;
        }

        /// <summary>
        /// Sets the day's bit in memory only; callers store it with SetData. Dates out of range are
        /// ignored.
        /// </summary>
        private void SetOn(System.DateTime dateTime)
        {
            int toIndex    = ToIndex(dateTime);
            if (toIndex == -1)
                return;
            int toBit = ToBit(dateTime);

            byte dayFlag = bytes[toIndex];
            dayFlag |= (byte)(1 << toBit);
            bytes[toIndex] = dayFlag;
        }

        private void SetOff(System.DateTime dateTime)
        {
            int toIndex    = ToIndex(dateTime);
            if (toIndex == -1)
                return;
            int toBit = ToBit(dateTime);

            byte dayFlag = bytes[toIndex];
            byte mask = (byte)(1 << toBit);
            // XOR with 255 inverts the mask, so the AND clears only this day's bit.
            mask = (byte)(255 ^ mask);
            dayFlag = (byte)(dayFlag & mask);
            bytes[toIndex] = dayFlag;
        }

        /// <summary>
        /// Reloads the bitset from user data before each lookup, so the result reflects the stored
        /// state; this holds because every change to the bits is written out right after it is
        /// made.
        /// </summary>
        private bool IsSet(System.DateTime dateTime)
        {
            GetData();
            int toIndex = ToIndex(dateTime);

            bool result = false;
            if (-1 != toIndex)
            {

                int toBit = ToBit(dateTime);

                // Indexes past the end of the array read as not completed.
                byte dayFlag = (toIndex < bytes.Length ? bytes[toIndex] : (byte)0);
                byte mask = (byte)(1 << toBit);
                result = ((dayFlag & mask) == mask);
            }

            return result;
        }
        public bool HasCompleted(System.DateTime dateTime)
        {
            return IsSet(dateTime);
        }

        /// <summary>
        /// Counts completed days by checking each date of the month; February 2024, for example,
        /// tests 29 dates, and each test decodes the stored bitset again through IsSet.
        /// </summary>
        public int GetCompletedChallengesOnMonth( int month , int year)
        {
            int totalData = DateTime.DaysInMonth(year, month);
            int result = 0;
            for (var i = 0; i < totalData; i++)
            {
                if ( HasCompleted(new System.DateTime(year, month, i + 1)) )
                {
                    //완료된 경우라면 
                    result = result + 1;
                }
            }
            
            
            return result;
        }

        /// <summary>
        /// IsSet reloads the stored bitset first, so the bit is set on top of the stored state and
        /// the whole array is then written back.
        /// </summary>
        public void Complete(System.DateTime dateTime)
        {
            if (true == IsSet(dateTime))
            {
                //이경우는 무엇인가? 이미 완료된 경우인데.. 다시 한번 완료 처리 되었다는 것은 무엇인가? 
            }
            SetOn(dateTime);
            SetData();
        }
        public void Failed(System.DateTime dateTime)
        {

        }
        /// <summary>
        /// Clears the day's bit and writes the bitset back at once.
        /// </summary>
        public void InComplete(System.DateTime dateTime)
        {
            SetOff(dateTime);
            SetData();
        }


        /// <summary>
        /// Fills dayData from the file in record order; Setup calls it after the array is
        /// allocated.
        /// </summary>
        void LoadChallengeData()
        {
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, "CMDailyData.dat");

            if (System.IO.File.Exists(filePath))
            {
                using (Stream stream = File.OpenRead(filePath))
                {
                    using (var reader = new BinaryReader(stream))
                    {
                        // Reads up to HowManyYears*370 records. A file written with fewer years
                        // ends early, and the later days stay empty.
                        for ( var i = 0; i < (HowManyYears * 370) && stream.Position < stream.Length; i++)
                        {
                            dayData[i] = DayChallenge.Read(reader);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Creates the file from the freshly allocated, all-zero dayData when it is missing, so
        /// LoadChallengeData always has a file to read.
        /// </summary>
        private void InitChallengeData()
        {
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, "CMDailyData.dat");
            if (!System.IO.File.Exists(filePath))
            {
                SaveChallengeData();
            }
        }

        /// <summary>
        /// Overwrites the file with all HowManyYears*370 records at 3 bytes each, including slots
        /// that are never addressed.
        /// </summary>
        void SaveChallengeData()
        {
            string filePath = System.IO.Path.Combine(Application.persistentDataPath, "CMDailyData.dat");
            using (Stream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
            {
                using (var writer = new BinaryWriter(stream))
                {
                    for ( var i = 0; i < (HowManyYears * 370); i++)
                    {
                        dayData[i].Save(writer);
                    }
                }
            }
        }

        /// <summary>
        /// Gives the record index in dayData, or -1 out of range. Each year takes 370 slots, so 1
        /// March 2021 with StartYear 2020 maps to 370 + 59 = 429, and slots 366 to 369 of each year
        /// are never addressed.
        /// </summary>
        private int ToDataIndex(System.DateTime dateTime)
        {
            int year = dateTime.Year;

            if (year < StartYear || year >= (StartYear + HowManyYears))
                return -1;

            int fromYear = (year - StartYear) * (370);
            int fromDayOfYear = (dateTime.DayOfYear - 1);
            int result = (fromYear + fromDayOfYear);
            return result;
        }


        /// <summary>
        /// Dates out of range read as 0.
        /// </summary>
        public int GetFreeAttempts(System.DateTime dateTime)
        {
            int toIndex = ToDataIndex(dateTime);
            int value = (toIndex != -1 ? dayData[toIndex].FreeAttempts : 0);
            return value;
        }
        public int GetAttemptCount(System.DateTime dateTime)
        {
            int toIndex = ToDataIndex(dateTime);
            int value = (toIndex != -1 ? dayData[toIndex].AttemptCount : 0);
            return value;
        }

        /// <summary>
        /// The value is cast to byte, so only its low 8 bits are kept; 300, for example, is stored
        /// as 44.
        /// </summary>
        public void SetFreeAttempts(System.DateTime dateTime, int value)
        {
            int toIndex = ToDataIndex(dateTime);
            if (toIndex != -1)
                dayData[toIndex].FreeAttempts = (byte)value;
        }
        /// <summary>
        /// The cast to ushort keeps only the low 16 bits of the value.
        /// </summary>
        public void SetAttemptCount(System.DateTime dateTime, int value)
        {
            int toIndex = ToDataIndex(dateTime);
            if (toIndex != -1)
                dayData[toIndex].AttemptCount = (ushort)value;
        }


        /// <summary>
        /// Only positive amounts are added, and the byte sum wraps past 255 in an unchecked
        /// context.
        /// </summary>
        public void AddFreeAttempts(System.DateTime dateTime, int value)
        {
            int toIndex = ToDataIndex(dateTime);
            if (toIndex != -1 && value > 0)
                dayData[toIndex].FreeAttempts += (byte)value;
        }
        public void DecFreeAttempts(System.DateTime dateTime)
        {
            int toIndex = ToDataIndex(dateTime);
            if (toIndex != -1 )
                dayData[toIndex].FreeAttempts -= 1;
        }
        /// <summary>
        /// Consumes one free attempt and counts it as an attempt; both changes stay in memory until
        /// Save.
        /// </summary>
        public void UseFreeAttempts(System.DateTime dateTime)
        {
            DecFreeAttempts(dateTime);
            AddAttemptCount(dateTime, 1);
        }

        public void AddAttemptCount( System.DateTime dateTime, int value)
        {
            int toIndex = ToDataIndex(dateTime);
            if (toIndex != -1)
                dayData[toIndex].AttemptCount += (ushort)value;
        }

        /// <summary>
        /// Writes the attempt records to disk; completion bits are already stored by Complete and
        /// InComplete.
        /// </summary>
        public void Save()
        {
            SaveChallengeData();
        }
    }
}
