/*
 * One row of QuestionLoader's list: id, name and type.
 */
namespace ValdaRio.Forms
{
    internal class Question
    {
        public int QueId { get; set; }

        public string QueName { get; set; }

        public string QueType { get; set; }
    }
}
