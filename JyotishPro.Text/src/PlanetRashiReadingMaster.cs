/*
 * Maps each pairing of a graha and a rashi to a fixed Japanese reading paragraph and returns it
 * through a single lookup method. The table is a static dictionary built once when the type is
 * first used, and nothing in this code changes it afterwards. Get reads that table first and
 * composes a one-line sentence only when the pair has no entry. Callers need no setup or call
 * order: Get and Entries can be used directly, and Get never returns an empty result for a pair
 * that is present.
 */
namespace JyotishPro.Text;

/// <summary>惑星がラーシに位置するときの日本語読解。</summary>
public static class PlanetRashiReadingMaster
{
    /// <summary>惑星+ラーシの読解を取得する。未登録の組み合わせは惑星・ラーシの読みを合成した汎化文を返す。</summary>
    public static string Get(JyotishPro.Core.Domain.Graha graha, JyotishPro.Core.Domain.Rashi rashi)
    {
        // The key is a value tuple, so a lookup matches when both the graha and the rashi
        // components are equal. A single TryGetValue does the existence check and the fetch in one
        // hash lookup. On a miss the out variable holds its default value and is never read.
        if (Entries.TryGetValue((graha, rashi), out var text))
        {
            // Returns the stored paragraph exactly as written in Entries, so every call for the
            // same pair gets the same string. For example, Get(Graha.Sun, Rashi.Mesha) returns
            // the first paragraph of the table, the one that begins 太陽が牡羊座にあると.
            return text;
        }

        // Reached only for a pair that is not a key in Entries. The table lists all twelve rashis
        // for each of the nine grahas it names, 108 keys in all, so any of those pairs never gets
        // here. The fallback joins the two glossary names with the particles が and に and ends with
        // ある配置です。 For a graha named X and a rashi named Y, the result is XがYにある配置です。
        return $"{JyotishPro.Core.Domain.JyotishGlossary.JapaneseName(graha)}が{JyotishPro.Core.Domain.JyotishGlossary.JapaneseName(rashi)}にある配置です。";
    }

    /// <summary>(惑星, ラーシ) → 解説文の静的辞書。108 組を格納する。</summary>
    public static System.Collections.Generic.IReadOnlyDictionary<(JyotishPro.Core.Domain.Graha, JyotishPro.Core.Domain.Rashi), string> Entries { get; } = new System.Collections.Generic.Dictionary<(JyotishPro.Core.Domain.Graha, JyotishPro.Core.Domain.Rashi), string>
    {
        // Entries are grouped by graha, with twelve per graha in rashi order from Mesha to Meena.
        // Each paragraph combines the rashi's modality, element and trait phrase with a theme
        // phrase and a closing sentence that are fixed for each graha. Three sentence shapes take
        // turns from one entry to the next. The initializer uses the indexer form, so a repeated
        // key silently overwrites the earlier text instead of throwing. Removing a line sends that
        // pair to the generic sentence in Get.
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Mesha)] = "太陽が牡羊座にあると、物事の口火を切る活動宮の火のラーシに置かれ、自我の表現や誇りが「開拓者のような即断力と競争心」という色合いを帯びやすくなります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "牡牛座（じっくり構える不動宮の地のラーシ）に入った太陽は、落ち着いた粘り強さと物質的な安定志向を通して自我の表現や誇りを表しやすい配置です。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Mithuna)] = "太陽を双子座に持つ人は、状況に合わせて動く柔軟宮の風のラーシらしい好奇心旺盛な柔軟さと情報への関心を土台に自我の表現や誇りを育てていく傾向があります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Karka)] = "太陽が蟹座にあると、感情から動き出す活動宮の水のラーシに置かれ、自我の表現や誇りが「情に厚く身内を守ろうとする包容力」という色合いを帯びやすくなります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Simha)] = "獅子座（情熱を持続させる不動宮の火のラーシ）に入った太陽は、堂々とした自己表現と統率への意欲を通して自我の表現や誇りを表しやすい配置です。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Kanya)] = "太陽を乙女座に持つ人は、細部まで調整する柔軟宮の地のラーシらしい緻密な分析力と奉仕的な几帳面さを土台に自我の表現や誇りを育てていく傾向があります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Tula)] = "太陽が天秤座にあると、関係を起点に動く活動宮の風のラーシに置かれ、自我の表現や誇りが「均衡を重んじる社交性と美意識」という色合いを帯びやすくなります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "蠍座（深く沈み込む不動宮の水のラーシ）に入った太陽は、内に秘めた集中力と変容への志向を通して自我の表現や誇りを表しやすい配置です。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Dhanu)] = "太陽を射手座に持つ人は、理想を追いかける柔軟宮の火のラーシらしい楽観的な向上心と自由への探求心を土台に自我の表現や誇りを育てていく傾向があります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Makara)] = "太陽が山羊座にあると、現実を築き上げる活動宮の地のラーシに置かれ、自我の表現や誇りが「地道な責任感と長期的な忍耐力」という色合いを帯びやすくなります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Kumbha)] = "水瓶座（独自路線を貫く不動宮の風のラーシ）に入った太陽は、独自の視点を貫く革新性と博愛の意識を通して自我の表現や誇りを表しやすい配置です。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Sun, JyotishPro.Core.Domain.Rashi.Meena)] = "太陽を魚座に持つ人は、境界を溶かして共感する柔軟宮の水のラーシらしい直感的な共感力と内面世界への傾きを土台に自我の表現や誇りを育てていく傾向があります。誇りと自己主張、周囲との調和のバランスをとることが鍵になる配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Mesha)] = "牡羊座（物事の口火を切る活動宮の火のラーシ）に入った月は、開拓者のような即断力と競争心を通して心の動きや感情表現を表しやすい配置です。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "月を牡牛座に持つ人は、じっくり構える不動宮の地のラーシらしい落ち着いた粘り強さと物質的な安定志向を土台に心の動きや感情表現を育てていく傾向があります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Mithuna)] = "月が双子座にあると、状況に合わせて動く柔軟宮の風のラーシに置かれ、心の動きや感情表現が「好奇心旺盛な柔軟さと情報への関心」という色合いを帯びやすくなります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Karka)] = "蟹座（感情から動き出す活動宮の水のラーシ）に入った月は、情に厚く身内を守ろうとする包容力を通して心の動きや感情表現を表しやすい配置です。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Simha)] = "月を獅子座に持つ人は、情熱を持続させる不動宮の火のラーシらしい堂々とした自己表現と統率への意欲を土台に心の動きや感情表現を育てていく傾向があります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Kanya)] = "月が乙女座にあると、細部まで調整する柔軟宮の地のラーシに置かれ、心の動きや感情表現が「緻密な分析力と奉仕的な几帳面さ」という色合いを帯びやすくなります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Tula)] = "天秤座（関係を起点に動く活動宮の風のラーシ）に入った月は、均衡を重んじる社交性と美意識を通して心の動きや感情表現を表しやすい配置です。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "月を蠍座に持つ人は、深く沈み込む不動宮の水のラーシらしい内に秘めた集中力と変容への志向を土台に心の動きや感情表現を育てていく傾向があります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Dhanu)] = "月が射手座にあると、理想を追いかける柔軟宮の火のラーシに置かれ、心の動きや感情表現が「楽観的な向上心と自由への探求心」という色合いを帯びやすくなります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Makara)] = "山羊座（現実を築き上げる活動宮の地のラーシ）に入った月は、地道な責任感と長期的な忍耐力を通して心の動きや感情表現を表しやすい配置です。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Kumbha)] = "月を水瓶座に持つ人は、独自路線を貫く不動宮の風のラーシらしい独自の視点を貫く革新性と博愛の意識を土台に心の動きや感情表現を育てていく傾向があります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Moon, JyotishPro.Core.Domain.Rashi.Meena)] = "月が魚座にあると、境界を溶かして共感する柔軟宮の水のラーシに置かれ、心の動きや感情表現が「直感的な共感力と内面世界への傾き」という色合いを帯びやすくなります。気分に流されすぎず、安心できる居場所の形を探りたい配置です。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Mesha)] = "火星を牡羊座に持つ人は、物事の口火を切る活動宮の火のラーシらしい開拓者のような即断力と競争心を土台に行動力や意志の押し出し方を育てていく傾向があります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "火星が牡牛座にあると、じっくり構える不動宮の地のラーシに置かれ、行動力や意志の押し出し方が「落ち着いた粘り強さと物質的な安定志向」という色合いを帯びやすくなります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Mithuna)] = "双子座（状況に合わせて動く柔軟宮の風のラーシ）に入った火星は、好奇心旺盛な柔軟さと情報への関心を通して行動力や意志の押し出し方を表しやすい配置です。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Karka)] = "火星を蟹座に持つ人は、感情から動き出す活動宮の水のラーシらしい情に厚く身内を守ろうとする包容力を土台に行動力や意志の押し出し方を育てていく傾向があります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Simha)] = "火星が獅子座にあると、情熱を持続させる不動宮の火のラーシに置かれ、行動力や意志の押し出し方が「堂々とした自己表現と統率への意欲」という色合いを帯びやすくなります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Kanya)] = "乙女座（細部まで調整する柔軟宮の地のラーシ）に入った火星は、緻密な分析力と奉仕的な几帳面さを通して行動力や意志の押し出し方を表しやすい配置です。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Tula)] = "火星を天秤座に持つ人は、関係を起点に動く活動宮の風のラーシらしい均衡を重んじる社交性と美意識を土台に行動力や意志の押し出し方を育てていく傾向があります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "火星が蠍座にあると、深く沈み込む不動宮の水のラーシに置かれ、行動力や意志の押し出し方が「内に秘めた集中力と変容への志向」という色合いを帯びやすくなります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Dhanu)] = "射手座（理想を追いかける柔軟宮の火のラーシ）に入った火星は、楽観的な向上心と自由への探求心を通して行動力や意志の押し出し方を表しやすい配置です。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Makara)] = "火星を山羊座に持つ人は、現実を築き上げる活動宮の地のラーシらしい地道な責任感と長期的な忍耐力を土台に行動力や意志の押し出し方を育てていく傾向があります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Kumbha)] = "火星が水瓶座にあると、独自路線を貫く不動宮の風のラーシに置かれ、行動力や意志の押し出し方が「独自の視点を貫く革新性と博愛の意識」という色合いを帯びやすくなります。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mars, JyotishPro.Core.Domain.Rashi.Meena)] = "魚座（境界を溶かして共感する柔軟宮の水のラーシ）に入った火星は、直感的な共感力と内面世界への傾きを通して行動力や意志の押し出し方を表しやすい配置です。勢いのある行動と、丁寧に間合いを計る姿勢の両立が課題になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Mesha)] = "水星が牡羊座にあると、物事の口火を切る活動宮の火のラーシに置かれ、考え方や言葉の使い方が「開拓者のような即断力と競争心」という色合いを帯びやすくなります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "牡牛座（じっくり構える不動宮の地のラーシ）に入った水星は、落ち着いた粘り強さと物質的な安定志向を通して考え方や言葉の使い方を表しやすい配置です。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Mithuna)] = "水星を双子座に持つ人は、状況に合わせて動く柔軟宮の風のラーシらしい好奇心旺盛な柔軟さと情報への関心を土台に考え方や言葉の使い方を育てていく傾向があります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Karka)] = "水星が蟹座にあると、感情から動き出す活動宮の水のラーシに置かれ、考え方や言葉の使い方が「情に厚く身内を守ろうとする包容力」という色合いを帯びやすくなります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Simha)] = "獅子座（情熱を持続させる不動宮の火のラーシ）に入った水星は、堂々とした自己表現と統率への意欲を通して考え方や言葉の使い方を表しやすい配置です。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Kanya)] = "水星を乙女座に持つ人は、細部まで調整する柔軟宮の地のラーシらしい緻密な分析力と奉仕的な几帳面さを土台に考え方や言葉の使い方を育てていく傾向があります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Tula)] = "水星が天秤座にあると、関係を起点に動く活動宮の風のラーシに置かれ、考え方や言葉の使い方が「均衡を重んじる社交性と美意識」という色合いを帯びやすくなります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "蠍座（深く沈み込む不動宮の水のラーシ）に入った水星は、内に秘めた集中力と変容への志向を通して考え方や言葉の使い方を表しやすい配置です。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Dhanu)] = "水星を射手座に持つ人は、理想を追いかける柔軟宮の火のラーシらしい楽観的な向上心と自由への探求心を土台に考え方や言葉の使い方を育てていく傾向があります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Makara)] = "水星が山羊座にあると、現実を築き上げる活動宮の地のラーシに置かれ、考え方や言葉の使い方が「地道な責任感と長期的な忍耐力」という色合いを帯びやすくなります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Kumbha)] = "水瓶座（独自路線を貫く不動宮の風のラーシ）に入った水星は、独自の視点を貫く革新性と博愛の意識を通して考え方や言葉の使い方を表しやすい配置です。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Mercury, JyotishPro.Core.Domain.Rashi.Meena)] = "水星を魚座に持つ人は、境界を溶かして共感する柔軟宮の水のラーシらしい直感的な共感力と内面世界への傾きを土台に考え方や言葉の使い方を育てていく傾向があります。この色合いに合わせた伝え方の工夫が、力を発揮する近道になります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Mesha)] = "牡羊座（物事の口火を切る活動宮の火のラーシ）に入った木星は、開拓者のような即断力と競争心を通して価値観や成長への志向を表しやすい配置です。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "木星を牡牛座に持つ人は、じっくり構える不動宮の地のラーシらしい落ち着いた粘り強さと物質的な安定志向を土台に価値観や成長への志向を育てていく傾向があります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Mithuna)] = "木星が双子座にあると、状況に合わせて動く柔軟宮の風のラーシに置かれ、価値観や成長への志向が「好奇心旺盛な柔軟さと情報への関心」という色合いを帯びやすくなります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Karka)] = "蟹座（感情から動き出す活動宮の水のラーシ）に入った木星は、情に厚く身内を守ろうとする包容力を通して価値観や成長への志向を表しやすい配置です。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Simha)] = "木星を獅子座に持つ人は、情熱を持続させる不動宮の火のラーシらしい堂々とした自己表現と統率への意欲を土台に価値観や成長への志向を育てていく傾向があります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Kanya)] = "木星が乙女座にあると、細部まで調整する柔軟宮の地のラーシに置かれ、価値観や成長への志向が「緻密な分析力と奉仕的な几帳面さ」という色合いを帯びやすくなります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Tula)] = "天秤座（関係を起点に動く活動宮の風のラーシ）に入った木星は、均衡を重んじる社交性と美意識を通して価値観や成長への志向を表しやすい配置です。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "木星を蠍座に持つ人は、深く沈み込む不動宮の水のラーシらしい内に秘めた集中力と変容への志向を土台に価値観や成長への志向を育てていく傾向があります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Dhanu)] = "木星が射手座にあると、理想を追いかける柔軟宮の火のラーシに置かれ、価値観や成長への志向が「楽観的な向上心と自由への探求心」という色合いを帯びやすくなります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Makara)] = "山羊座（現実を築き上げる活動宮の地のラーシ）に入った木星は、地道な責任感と長期的な忍耐力を通して価値観や成長への志向を表しやすい配置です。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Kumbha)] = "木星を水瓶座に持つ人は、独自路線を貫く不動宮の風のラーシらしい独自の視点を貫く革新性と博愛の意識を土台に価値観や成長への志向を育てていく傾向があります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Jupiter, JyotishPro.Core.Domain.Rashi.Meena)] = "木星が魚座にあると、境界を溶かして共感する柔軟宮の水のラーシに置かれ、価値観や成長への志向が「直感的な共感力と内面世界への傾き」という色合いを帯びやすくなります。恩恵を受け取りやすい半面、広げすぎない的の絞り方も助けになります。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Mesha)] = "金星を牡羊座に持つ人は、物事の口火を切る活動宮の火のラーシらしい開拓者のような即断力と競争心を土台に好みや人との関わり方を育てていく傾向があります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "金星が牡牛座にあると、じっくり構える不動宮の地のラーシに置かれ、好みや人との関わり方が「落ち着いた粘り強さと物質的な安定志向」という色合いを帯びやすくなります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Mithuna)] = "双子座（状況に合わせて動く柔軟宮の風のラーシ）に入った金星は、好奇心旺盛な柔軟さと情報への関心を通して好みや人との関わり方を表しやすい配置です。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Karka)] = "金星を蟹座に持つ人は、感情から動き出す活動宮の水のラーシらしい情に厚く身内を守ろうとする包容力を土台に好みや人との関わり方を育てていく傾向があります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Simha)] = "金星が獅子座にあると、情熱を持続させる不動宮の火のラーシに置かれ、好みや人との関わり方が「堂々とした自己表現と統率への意欲」という色合いを帯びやすくなります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Kanya)] = "乙女座（細部まで調整する柔軟宮の地のラーシ）に入った金星は、緻密な分析力と奉仕的な几帳面さを通して好みや人との関わり方を表しやすい配置です。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Tula)] = "金星を天秤座に持つ人は、関係を起点に動く活動宮の風のラーシらしい均衡を重んじる社交性と美意識を土台に好みや人との関わり方を育てていく傾向があります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "金星が蠍座にあると、深く沈み込む不動宮の水のラーシに置かれ、好みや人との関わり方が「内に秘めた集中力と変容への志向」という色合いを帯びやすくなります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Dhanu)] = "射手座（理想を追いかける柔軟宮の火のラーシ）に入った金星は、楽観的な向上心と自由への探求心を通して好みや人との関わり方を表しやすい配置です。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Makara)] = "金星を山羊座に持つ人は、現実を築き上げる活動宮の地のラーシらしい地道な責任感と長期的な忍耐力を土台に好みや人との関わり方を育てていく傾向があります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Kumbha)] = "金星が水瓶座にあると、独自路線を貫く不動宮の風のラーシに置かれ、好みや人との関わり方が「独自の視点を貫く革新性と博愛の意識」という色合いを帯びやすくなります。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Venus, JyotishPro.Core.Domain.Rashi.Meena)] = "魚座（境界を溶かして共感する柔軟宮の水のラーシ）に入った金星は、直感的な共感力と内面世界への傾きを通して好みや人との関わり方を表しやすい配置です。この色合いを活かした心地よい関係づくりに結びつきやすい配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Mesha)] = "土星が牡羊座にあると、物事の口火を切る活動宮の火のラーシに置かれ、責任の引き受け方や忍耐の質が「開拓者のような即断力と競争心」という色合いを帯びやすくなります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "牡牛座（じっくり構える不動宮の地のラーシ）に入った土星は、落ち着いた粘り強さと物質的な安定志向を通して責任の引き受け方や忍耐の質を表しやすい配置です。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Mithuna)] = "土星を双子座に持つ人は、状況に合わせて動く柔軟宮の風のラーシらしい好奇心旺盛な柔軟さと情報への関心を土台に責任の引き受け方や忍耐の質を育てていく傾向があります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Karka)] = "土星が蟹座にあると、感情から動き出す活動宮の水のラーシに置かれ、責任の引き受け方や忍耐の質が「情に厚く身内を守ろうとする包容力」という色合いを帯びやすくなります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Simha)] = "獅子座（情熱を持続させる不動宮の火のラーシ）に入った土星は、堂々とした自己表現と統率への意欲を通して責任の引き受け方や忍耐の質を表しやすい配置です。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Kanya)] = "土星を乙女座に持つ人は、細部まで調整する柔軟宮の地のラーシらしい緻密な分析力と奉仕的な几帳面さを土台に責任の引き受け方や忍耐の質を育てていく傾向があります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Tula)] = "土星が天秤座にあると、関係を起点に動く活動宮の風のラーシに置かれ、責任の引き受け方や忍耐の質が「均衡を重んじる社交性と美意識」という色合いを帯びやすくなります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "蠍座（深く沈み込む不動宮の水のラーシ）に入った土星は、内に秘めた集中力と変容への志向を通して責任の引き受け方や忍耐の質を表しやすい配置です。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Dhanu)] = "土星を射手座に持つ人は、理想を追いかける柔軟宮の火のラーシらしい楽観的な向上心と自由への探求心を土台に責任の引き受け方や忍耐の質を育てていく傾向があります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Makara)] = "土星が山羊座にあると、現実を築き上げる活動宮の地のラーシに置かれ、責任の引き受け方や忍耐の質が「地道な責任感と長期的な忍耐力」という色合いを帯びやすくなります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Kumbha)] = "水瓶座（独自路線を貫く不動宮の風のラーシ）に入った土星は、独自の視点を貫く革新性と博愛の意識を通して責任の引き受け方や忍耐の質を表しやすい配置です。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Saturn, JyotishPro.Core.Domain.Rashi.Meena)] = "土星を魚座に持つ人は、境界を溶かして共感する柔軟宮の水のラーシらしい直感的な共感力と内面世界への傾きを土台に責任の引き受け方や忍耐の質を育てていく傾向があります。最初はぎこちなくても、地道な積み重ねが後の支えになる配置です。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Mesha)] = "牡羊座（物事の口火を切る活動宮の火のラーシ）に入ったラーフは、開拓者のような即断力と競争心を通して願望の方向性や渇望の質を表しやすい配置です。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "ラーフを牡牛座に持つ人は、じっくり構える不動宮の地のラーシらしい落ち着いた粘り強さと物質的な安定志向を土台に願望の方向性や渇望の質を育てていく傾向があります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Mithuna)] = "ラーフが双子座にあると、状況に合わせて動く柔軟宮の風のラーシに置かれ、願望の方向性や渇望の質が「好奇心旺盛な柔軟さと情報への関心」という色合いを帯びやすくなります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Karka)] = "蟹座（感情から動き出す活動宮の水のラーシ）に入ったラーフは、情に厚く身内を守ろうとする包容力を通して願望の方向性や渇望の質を表しやすい配置です。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Simha)] = "ラーフを獅子座に持つ人は、情熱を持続させる不動宮の火のラーシらしい堂々とした自己表現と統率への意欲を土台に願望の方向性や渇望の質を育てていく傾向があります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Kanya)] = "ラーフが乙女座にあると、細部まで調整する柔軟宮の地のラーシに置かれ、願望の方向性や渇望の質が「緻密な分析力と奉仕的な几帳面さ」という色合いを帯びやすくなります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Tula)] = "天秤座（関係を起点に動く活動宮の風のラーシ）に入ったラーフは、均衡を重んじる社交性と美意識を通して願望の方向性や渇望の質を表しやすい配置です。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "ラーフを蠍座に持つ人は、深く沈み込む不動宮の水のラーシらしい内に秘めた集中力と変容への志向を土台に願望の方向性や渇望の質を育てていく傾向があります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Dhanu)] = "ラーフが射手座にあると、理想を追いかける柔軟宮の火のラーシに置かれ、願望の方向性や渇望の質が「楽観的な向上心と自由への探求心」という色合いを帯びやすくなります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Makara)] = "山羊座（現実を築き上げる活動宮の地のラーシ）に入ったラーフは、地道な責任感と長期的な忍耐力を通して願望の方向性や渇望の質を表しやすい配置です。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Kumbha)] = "ラーフを水瓶座に持つ人は、独自路線を貫く不動宮の風のラーシらしい独自の視点を貫く革新性と博愛の意識を土台に願望の方向性や渇望の質を育てていく傾向があります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Rahu, JyotishPro.Core.Domain.Rashi.Meena)] = "ラーフが魚座にあると、境界を溶かして共感する柔軟宮の水のラーシに置かれ、願望の方向性や渇望の質が「直感的な共感力と内面世界への傾き」という色合いを帯びやすくなります。強い願望を燃料にしつつ、視野を狭めすぎない工夫が大切になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Mesha)] = "ケートゥを牡羊座に持つ人は、物事の口火を切る活動宮の火のラーシらしい開拓者のような即断力と競争心を土台に手放し方や内省の質を育てていく傾向があります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Vrishabha)] = "ケートゥが牡牛座にあると、じっくり構える不動宮の地のラーシに置かれ、手放し方や内省の質が「落ち着いた粘り強さと物質的な安定志向」という色合いを帯びやすくなります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Mithuna)] = "双子座（状況に合わせて動く柔軟宮の風のラーシ）に入ったケートゥは、好奇心旺盛な柔軟さと情報への関心を通して手放し方や内省の質を表しやすい配置です。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Karka)] = "ケートゥを蟹座に持つ人は、感情から動き出す活動宮の水のラーシらしい情に厚く身内を守ろうとする包容力を土台に手放し方や内省の質を育てていく傾向があります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Simha)] = "ケートゥが獅子座にあると、情熱を持続させる不動宮の火のラーシに置かれ、手放し方や内省の質が「堂々とした自己表現と統率への意欲」という色合いを帯びやすくなります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Kanya)] = "乙女座（細部まで調整する柔軟宮の地のラーシ）に入ったケートゥは、緻密な分析力と奉仕的な几帳面さを通して手放し方や内省の質を表しやすい配置です。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Tula)] = "ケートゥを天秤座に持つ人は、関係を起点に動く活動宮の風のラーシらしい均衡を重んじる社交性と美意識を土台に手放し方や内省の質を育てていく傾向があります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Vrishchika)] = "ケートゥが蠍座にあると、深く沈み込む不動宮の水のラーシに置かれ、手放し方や内省の質が「内に秘めた集中力と変容への志向」という色合いを帯びやすくなります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Dhanu)] = "射手座（理想を追いかける柔軟宮の火のラーシ）に入ったケートゥは、楽観的な向上心と自由への探求心を通して手放し方や内省の質を表しやすい配置です。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Makara)] = "ケートゥを山羊座に持つ人は、現実を築き上げる活動宮の地のラーシらしい地道な責任感と長期的な忍耐力を土台に手放し方や内省の質を育てていく傾向があります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Kumbha)] = "ケートゥが水瓶座にあると、独自路線を貫く不動宮の風のラーシに置かれ、手放し方や内省の質が「独自の視点を貫く革新性と博愛の意識」という色合いを帯びやすくなります。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
        [(JyotishPro.Core.Domain.Graha.Ketu, JyotishPro.Core.Domain.Rashi.Meena)] = "魚座（境界を溶かして共感する柔軟宮の水のラーシ）に入ったケートゥは、直感的な共感力と内面世界への傾きを通して手放し方や内省の質を表しやすい配置です。焦って結論を急がず、じっくり内面と向き合いたい配置になります。",
    };
}
