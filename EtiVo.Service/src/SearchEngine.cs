/*
 * Filters queue items by a search string of words, quoted phrases and '-'-prefixed exclusions.
 * Search parses the string into sub-phrases, then checks an item's fields one after another. Fits
 * sets one bit per satisfied sub-phrase in a mask shared across all fields of the current item,
 * and the item is added once every bit is set. A negated sub-phrase found in any field rejects the
 * item at once.
 */
namespace EtiVo.Service {

	using System;
	using System.Collections;
	using System.Text;


	internal class SearchEngine {

		ArrayList m_result;
		ArrayList m_parsed;
		string m_searchString;
		ulong m_currentCoverage;
		QueueItem m_currentItem;
		ulong m_neededCoverage;

		internal SearchEngine() {
		}

		internal QueueItem[] Search(QueueItem[] items, string searchString) {
			searchString = searchString.ToUpper();
			m_result = new ArrayList(items.Length);
			m_searchString = searchString;
			m_parsed = ParseSearchString();
			// One bit per sub-phrase, e.g. two sub-phrases give a needed mask of 3 (binary 11).
			m_neededCoverage = ((ulong) 1 << m_parsed.Count) - 1;
			foreach (QueueItem item in items) {
				m_currentItem = item;
				m_currentCoverage = 0;
				if (!StopSearch(item.ShowInfo.Title, false)
					&& !StopSearch(item.ShowInfo.Episode, false)
					&& !StopSearch(item.ShowInfo.Description, false)
					&& !StopSearch(item.ShowInfo.ExecProducers, false)
					&& !StopSearch(item.ShowInfo.Actors, false)) {
					StopSearch(item.ShowInfo.GuestStars, true);
				}
				m_currentItem = null;
			}
			QueueItem[] result = new QueueItem[m_result.Count];
			m_result.CopyTo(result);
			return result;
		}

		bool StopSearch(string st, bool last) {
			Fit fit = Fits(st, last);
			if (fit == Fit.Accept) {
				m_result.Add(m_currentItem);
			}
			// Unknown means keep looking in the next field.
			return (fit == Fit.Accept | fit == Fit.Reject);
		}

		bool StopSearch(ShowInfo.NameCollection coll, bool last) {
			int cnt = 0;
			foreach (string st in coll) {
				// Only the final entry of the final collection is checked as the last field.
				if (StopSearch(st, last && cnt == coll.Count - 1)) {
					return true;
				}
				cnt++;
			}
			if (cnt == 0) {
				if (last) {
					// An empty last collection still gets one check, so absent negated terms can
					// be credited.
					return StopSearch("", last);
				}
			}
			return false;
		}

		Fit Fits(string st, bool last) {
			st = st.ToUpper();
			bool found;
			int cnt = 0;
			foreach (SearchSubPhrase phrase in m_parsed) {
				found = st.IndexOf(phrase.Phrase) > -1;
				bool set = false;
				if (found) {
					if (phrase.Neg) {
						return Fit.Reject;
					} else {
						set = true;
					}
				} else {
					// A negated term counts as satisfied only in the last field, after every
					// earlier field has lacked it.
					if (phrase.Neg & last) {
						set = true;
					}
				}
				if (set) {
					m_currentCoverage |= ((ulong) 1 << cnt);
				}
				if (m_currentCoverage == m_neededCoverage) {
					return Fit.Accept;
				}
				cnt++;
			}
			return Fit.Unknown;
		}

		internal ArrayList ParseSearchString() {
			StringBuilder sb = new StringBuilder(15);
			ArrayList coll = new ArrayList();
			bool neg = false;
			bool inside = false;
			char last = ' ';
			int cnt = 0;
			foreach (char c in m_searchString) {
				cnt++;
				bool updateLast, append, commit;
				updateLast = true;
				append = false;
				commit = false;
				if (c == ' ') {
					if (!inside) {
						commit = true;
					} else {
						append = true;
					}
				} else if (c == '-') {
					// '-' negates only at the start of a term: "-foo" excludes, but "a-b" keeps
					// the dash.
					if (last == ' ' && !inside) {
						neg = true;
					} else {
						append = true;
					}
				} else if (c == '"') {
					if (inside) {
						inside = false;
						commit = true;
						updateLast = false;
						// Resetting last lets a '-' right after a closing quote start a new
						// negated term.
						last = ' ';
					} else if (last == ' ' || last == '-') {
						inside = true;
					}
				} else {
					append = true;
				}
				if (append) { sb.Append(c); }
				// The final character also commits, so an unterminated quote still yields a
				// phrase.
				if (commit || cnt == m_searchString.Length) {
					if (sb.Length > 0) {
						SearchSubPhrase phrase = new SearchSubPhrase();
						phrase.Neg = neg;
						phrase.Phrase = sb.ToString();
						coll.Add(phrase);
						sb.Length = 0;
					}
					neg = false;
				}
				if (updateLast) {
					last = c;
				}
			}
			return coll;
		}

	}

	internal class SearchSubPhrase {
		internal SearchSubPhrase() {
		}
		public string Phrase = "";						// string to search for
		public bool Neg = false;						// should the string NOT be present
	}

}
