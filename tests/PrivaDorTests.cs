using System;
using System.IO;
using System.Text;
using PrivaDor;
using Xunit;

namespace Tests
{
    public class PrivaDorTests : IDisposable
    {
        private readonly string Dir = Path.Combine(Path.GetTempPath(), "pdtest_" + Guid.NewGuid().ToString("N"));

        public PrivaDorTests() { Directory.CreateDirectory(Dir); }

        public void Dispose() { Directory.Delete(Dir, true); }

        // 40-byte record: name (0, 20, Unicode) and age (20, 4, int).
        private static DataRecord Rec(string name, int age)
        {
            byte[] data = new byte[40];
            Encoding.Unicode.GetBytes(name).CopyTo(data, 0);
            SyriVan.Int32ToArray(age).CopyTo(data, 20);
            DataRecord rec = new DataRecord();
            rec.setData(data, data.Length);
            return rec;
        }

        private static string Name(DataRecord rec)
        {
            return Encoding.Unicode.GetString(rec.getData(null), 0, 20).TrimEnd('\0');
        }

        [Fact]
        public void MainKeyFileAddsAndReadsRecords()
        {
            string path = Path.Combine(Dir, "cust.fis");
            using (FIsam file = new FIsam())
            {
                file.Create(path, "CUST", new KeyInfo("NAME", 0, 20, keyType_EN.ISKEY_UNICODE, 0x41, 0xff, 0, 0, keyType_EN.ISKEY_UNICODE, 0x41), "users", 4096, null);
                foreach (string n in new[] { "Tanaka", "Abe", "Mori" })
                {
                    DataRecord rec = Rec(n, 30);
                    rec.setParentFile(file);
                    file.AddRecord(rec);
                }
                file.Close();
            }
            using (FIsam file = new FIsam(path, 4096, IsamOpenMode.READ_ONLY))
            {
                Assert.Equal(3u, file.getRecCnt());
                Assert.Equal("Mori", Name(file.ReadRecord(Encoding.Unicode.GetBytes("Mori".PadRight(10, '\0')), 1)));
                DataRecord r = file.FirstRecord(1);
                Assert.Equal("Abe", Name(r));
                r = file.NextRecord(r);
                Assert.Equal("Mori", Name(r));
            }
        }
    }
}
