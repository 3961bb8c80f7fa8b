/*
 * Fills a shared static list once, before its first use, by splitting a fixed string into rows and
 * each row into pipe-separated fields.
 */
using System.Collections.Generic;
using System.Linq;
using ValdaRio.Forms;

namespace QuestionBank
{
    internal class QuestionLoader
    {
        public static readonly List<Question> Questions = new List<Question>();
        static QuestionLoader()
        {
            // Splitting on \r and \n separately leaves empty pieces between them, which
            // RemoveEmptyEntries drops, yielding three rows.
            var lines = "1|基础金币(QQ等级X1000)|D 1.00\r\n2|道具(手气超好运)|D 0.05\r\n3|勇士强运15%|D 0.03\r\n"
                .Split("\r\n".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).ToList();
            lines.ForEach(line =>
            {
                string[] parts = line.Split("|".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                Questions.Add(new Question()
                {
                    QueType = parts[2],
                    QueName = parts[1],
                    QueId = int.Parse(parts[0])
                });
            });
        }
    }
}
