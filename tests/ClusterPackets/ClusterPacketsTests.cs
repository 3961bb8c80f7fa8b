using System.Collections.Generic;
using ExclusionScoring;
using Lucene.Net.Search;
using OptionalScoring;
using PacketEvents;
using ValdaRio.Framework;
using Xunit;

namespace PluginHost.Tests
{
	public class ClusterPacketsTests
	{
		/// <summary>
		/// A scorer over fixed documents, each with the same score.
		/// </summary>
		private class ListScorer : Scorer
		{
			private readonly int[] docs;
			private readonly float score;
			private int index = -1;

			public ListScorer(float score, params int[] docs) : base((Weight)null)
			{
				this.docs = docs;
				this.score = score;
			}

			public override int DocID => index < 0 ? -1 : index < docs.Length ? docs[index] : NO_MORE_DOCS;
			public override int Freq => 1;
			public override long GetCost() => docs.Length;
			public override float GetScore() => score;
			public override int NextDoc() { index++; return DocID; }
			public override int Advance(int target) { while (NextDoc() < target) { } return DocID; }
		}

		private static List<string> Walk(Scorer scorer)
		{
			List<string> hits = new List<string>();
			while (scorer.NextDoc() != DocIdSetIterator.NO_MORE_DOCS)
			{
				hits.Add(scorer.DocID + ":" + scorer.GetScore());
			}
			return hits;
		}

		[Fact]
		public void OptionalScorerAddsTheOptionalScoreOnSharedDocuments()
		{
			OptionalScorer scorer = new OptionalScorer(new ListScorer(1f, 1, 4, 6), new ListScorer(0.5f, 4, 5));
			Assert.Equal(new[] { "1:1", "4:1.5", "6:1" }, Walk(scorer));
		}

		[Fact]
		public void ExcludingScorerSkipsExcludedDocuments()
		{
			ExcludingScorer scorer = new ExcludingScorer(new ListScorer(2f, 2, 5, 7), new ListScorer(0f, 5));
			Assert.Equal(new[] { "2:2", "7:2" }, Walk(scorer));
		}

		[Fact]
		public void PacketEventArgsCarriesUserAndPackets()
		{
			QQUser user = new QQUser(10001, new byte[16]);
			PacketEventArgs<string, string> args = new PacketEventArgs<string, string>(user, "in", "out");
			Assert.Same(user, args.GetUser());
			Assert.Equal("in", args.GetInPacket());
			Assert.Equal("out", args.GetOutPacket());
		}
	}
}
