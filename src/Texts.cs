/*
 * Loads a table of localized strings from a text asset into one key-to-text dictionary per
 * supported locale, then answers lookups in whichever locale the game reports at the moment of
 * each call. The constructor reads the asset as a flat list of fields and takes them eight at a
 * time: a key followed by seven translations. Before storing each translation it expands bracketed
 * currency tokens into single marker characters through ReplaceSpecialCharacters. GetSpecialText
 * does not use the table; it returns long legal texts and their titles from literals in code, with
 * Lithuanian and Russian variants and English for every other locale. The static formatting
 * helpers run string.Format first and then the same token expansion, so tokens are expanded
 * whether they appear in the format string or in an argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Each instance owns its own translation table, built once in the constructor and only read
/// afterwards. The formatting helpers and the marker-character helpers are static and touch no
/// instance state, so they can be called without an instance, for example on strings that never
/// pass through the table.
/// </summary>
public class Texts
{
    /// <summary>
    /// The outer key is the locale and the inner key is the text key from the asset. The field
    /// initializer creates the empty outer dictionary before the constructor body runs, and the
    /// constructor then adds seven inner dictionaries. Each record in the asset adds one entry to
    /// all seven inner dictionaries together, or to none of them. As a result, after construction
    /// every inner dictionary holds exactly the same set of keys, and later code relies on that.
    /// </summary>
    protected Dictionary<EGameLocale, Dictionary<string, string>> m_allTextsTranslated = new Dictionary<EGameLocale, Dictionary<string, string>>();

    public Texts(TextAsset textAsset)
    {
        // The list is read by position only. Index 8n is a key, and indexes 8n+1 through 8n+7 are
        // its EN, LT, RU, FR, IT, DE and ES translations, in that fixed order. Nothing checks
        // column headers, so if the asset's columns were reordered, languages would be silently
        // swapped rather than rejected.
        List<string> textList = Global.Helper.GetUnicodeTextFields(textAsset);
        // Dictionary.Add throws ArgumentException when the key already exists. The seven Adds that
        // follow therefore need the outer dictionary to be empty at this point, and the Clear
        // guarantees that before any locale entry is added.
        m_allTextsTranslated.Clear();
        // Only the locales added here get a dictionary. GetText reads the outer dictionary through
        // its indexer with no fallback, so the current game locale must be one of these seven;
        // otherwise that lookup throws KeyNotFoundException instead of returning English.
        m_allTextsTranslated.Add(EGameLocale.EN, new Dictionary<string, string>());
        // The order of these Adds does not affect the outer dictionary. What matters is that each
        // locale here has a matching fixed column offset in the loop below: LT is offset 2, RU
        // offset 3, and so on.
        m_allTextsTranslated.Add(EGameLocale.LT, new Dictionary<string, string>());
        m_allTextsTranslated.Add(EGameLocale.RU, new Dictionary<string, string>());
        // FR, IT, DE and ES get full dictionaries from the asset, so GetText serves them normally.
        // GetSpecialText, by contrast, has literals only for LT and RU and gives English to these
        // four.
        m_allTextsTranslated.Add(EGameLocale.FR, new Dictionary<string, string>());
        m_allTextsTranslated.Add(EGameLocale.IT, new Dictionary<string, string>());
        m_allTextsTranslated.Add(EGameLocale.DE, new Dictionary<string, string>());
        m_allTextsTranslated.Add(EGameLocale.ES, new Dictionary<string, string>());

        // The loop moves forward by one eight-field record per pass. For example, a list of 24
        // fields gives i = 0, 8 and 16, which is three records. An empty list runs no passes and
        // leaves all seven dictionaries empty, so every later GetText call returns an empty
        // string. Each record start reads up to index i + 7, so the field count has to be a whole
        // multiple of eight for the last record to be complete.
        for (int i = 0; i < textList.Count; i += 8)
        {
            // The key is stored exactly as read and is not passed through
            // ReplaceSpecialCharacters. Lookups use the default string comparer, which is ordinal
            // and case-sensitive, so "Title" and "title" are separate keys, and a key containing a
            // bracket token must be looked up with the token as written.
            string key = textList[i];
            // Checking only the English dictionary is enough because of the invariant that all
            // seven dictionaries hold the same keys: a key present in EN is present in every
            // locale. When a key repeats, the first record wins and every later record with that
            // key is ignored in full, including its other six translations.
            if (m_allTextsTranslated[EGameLocale.EN].ContainsKey(key))
            {
                // The duplicate warning is written only inside the Unity editor. In player builds
                // a repeated key is skipped with no output at all, which leaves the first record's
                // texts in place.
                if (Platform.IsUnityEditor)
                    Debug.Log("Translated texts key '" + textList[i] + "' already exists");
                // Skipping with continue still advances i by eight through the loop header. The
                // whole duplicate record is therefore passed over, and the next iteration lands on
                // the next key rather than in the middle of a record.
                continue;
            }

            // Tokens are expanded once, at load time, so GetText returns strings that are ready to
            // display and callers must not expand them again. For example, an asset value "Buy for
            // 50[D]" is stored as "Buy for 50" followed by DiamondEnabledSpecialCharacter. An
            // empty field is stored as an empty string, which GetText then returns just as it
            // would for a missing key, except that no error is logged.
            m_allTextsTranslated[EGameLocale.EN].Add(key, ReplaceSpecialCharacters(textList[i + 1]));
            // The offsets from i + 2 to i + 7 must stay in step with the locale order of the asset
            // columns. Moving one locale's line without changing its offset would store another
            // language's text under that locale.
            m_allTextsTranslated[EGameLocale.LT].Add(key, ReplaceSpecialCharacters(textList[i + 2]));
            m_allTextsTranslated[EGameLocale.RU].Add(key, ReplaceSpecialCharacters(textList[i + 3]));
            m_allTextsTranslated[EGameLocale.FR].Add(key, ReplaceSpecialCharacters(textList[i + 4]));
            m_allTextsTranslated[EGameLocale.IT].Add(key, ReplaceSpecialCharacters(textList[i + 5]));
            m_allTextsTranslated[EGameLocale.DE].Add(key, ReplaceSpecialCharacters(textList[i + 6]));
            // This is the highest index touched per record. A trailing partial record whose key
            // fits in the list but whose Spanish field does not would make this read go past the
            // end of the list.
            m_allTextsTranslated[EGameLocale.ES].Add(key, ReplaceSpecialCharacters(textList[i + 7]));
        }
    }

    /// <summary>
    /// Gets text in the current selected language by key.
    /// </summary>
    /// <param name="strKey">Key.</param>
    public string GetText(string strKey)
    {
        // The locale is fetched on every call rather than cached in the object, so switching the
        // game language takes effect on the next lookup without rebuilding this table.
        EGameLocale currLanguage = Global.Helper.GetCurrentGameLocale();
        // The indexer has no fallback. The locale returned above must be one of the seven added in
        // the constructor, or this line throws before any key check happens.
        Dictionary<string, string> currDictionary = m_allTextsTranslated[currLanguage];
        // A null key makes ContainsKey throw ArgumentNullException, so callers must pass a
        // non-null key. Since all locales share the same key set, a key missing here is missing in
        // every locale, not just in the current one.
        if (currDictionary.ContainsKey(strKey))
        {
            // The returned value already has its bracket tokens replaced by marker characters,
            // because the constructor expanded them when it stored the value.
            return currDictionary[strKey];
        }

        // A missing key is reported only in the editor, and the message names both the key and the
        // locale to help track down absent rows. In builds the call quietly falls through to the
        // empty result.
        if (Platform.IsUnityEditor)
            Debug.LogError("Translated texts key '" + strKey + "' not found in " + currLanguage + " dictionary");

        // no text found
        return string.Empty;
    }

    /// <summary>
    /// Gets the special text.
    /// </summary>
    /// <returns>The special text.</returns>
    /// <param name="strKey">Key.</param>
    public string GetSpecialText(string strKey)
    {
        // The key selects one of four hard-coded texts. These strings never come from the asset
        // table and are not passed through ReplaceSpecialCharacters. A null key matches no case
        // label, so it goes to the default branch, finds no title there either, and ends with an
        // empty string.
        switch (strKey)
        {
            // The full privacy text is chosen by locale in the inner switch. Every branch of that
            // switch returns, so this section never reaches the next case label.
            case "PrivacyPolicyInfo":
                // As in GetText, the locale is read at call time, so the language of the returned
                // text follows the current game setting.
                switch (Global.Helper.GetCurrentGameLocale())
                {
                    // C# picks case labels by value and not by their position in the source, so
                    // placing default first does not shadow LT or RU. LT and RU get their own
                    // texts, and every other locale, including EN, FR, IT, DE and ES, gets this
                    // English text.
                    default:
                        // This is a verbatim string. A doubled quote inside it yields one quote
                        // character, and the line breaks in the source become line breaks in the
                        // returned text. Paragraph breaks are therefore part of the literal itself
                        // and follow whatever line endings the source file uses.
                        return
@"The security of your personal information is important to us. This Privacy Policy is designed to help you feel more confident about the privacy and security of your information when using or accessing any GI game, application or any other digital content (""Service"").
By using our Service you agree to the collection and use of your personal information by us in accordance with this Privacy Policy. If you do not agree to the terms of this Privacy Policy, please do not provide us with any information and do not use the Services.
This Privacy Policy (together with our Terms and Conditions of Use) sets out the basis on which we process any personal information we collect from you, or that you provide to us through the Service.
If you have any questions or suggestions regarding our Privacy Policy, please contact us at: support@granite-isle.example.
The terms ""GI""/""we""/""our""/""us"" when used in this Privacy Policy means UAB Granite Isle, and ""you""/""your"" means you as a user of our Service.
1. AGE REQUIREMENTS
We do not knowingly collect personal information from children under 1 8 years of age. If you are under 1 8 years old, please do not provide any personal information to us.
2. INFORMATION WE MAY COLLECT FROM YOU
2.1 We may collect and process the following information about you:
2.1.1 information that you provide when registering for our Services;
2.1.2 information that you publish on your user profile or which you post on in-game message boards. Please note that information that you voluntarily make public in your user profile, or which you disclose by posting comments will be publicly available and viewable by others. We do not hold any liability for any information that you voluntarily choose to be public through such and/or other explicit actions;
2.1.3 information that you authorise a third party (e.g. a social network such as Facebook) to share with us, such as your email address or other information that may identify you;
2.1.4 correspondence, or a record of it, if you should contact us;
2.1.5 surveys that you complete;
2.1.6 statistical data about your browsing actions and patterns, which does not identify you. This means information about your computer and your use of our Services, including (where available) your IP address, unique mobile device identifier (UDID), International Mobile Equipment ID (IMEI), Android ID, device MAC address, social platform ID, advertising ID for Android platform, ID for advertisers (IDFA) and ID for vendors (IDFV) for iOS platform, OPEN UDID, ODIN, browser information, operating system, timestamps, the pages that you request, applications downloaded, traffic data, location data, weblogs and other communication data, and the resources that you access.
3. HOW WE USE YOUR INFORMATION
3.1 We use information held about you in the following ways:
3.1.1 to ensure that the Service is presented in the most effective manner for you and for your device;
3.1.2 to identify you when you use the Service;
3.1.3 to answer your questions and improve the Service;
3.1.4 to notify you about changes to our Service;
3.1.5 to provide you with updates and other information about special offers and new features of our Service;
3.1.6 for marketing purposes where you agree to this by not turning off this setting on your device (refer to your device settings) or withdraw your consent, by contacting us.
4. HOW WE SHARE YOUR INFORMATION
4.1 We may share your personal information with third parties in the following circumstances:
4.1.1 for marketing purposes;
4.1.2 to other members of the Granite Isle group of companies, our partners and service providers for the purpose of: managing or administering certain aspects of our Service; for analytics purposes; and to help us develop new services;
4.1.3 to protect the rights, property or safety of us or other Service users;
4.1.4 where we are obliged, or permitted, to do so by law; or
4.1.5 if we (or substantially all of our assets) are acquired by a third party, in which case personal information held by us about our users will be one of the transferred assets.
We may pass aggregated information to third parties about how our users use our Service but this will not include information which could be used to identify you.
5. WHERE WE STORE YOUR INFORMATION
5.1 We take appropriate organisational and technical measures to protect the personal information that we hold. We limit access to your personal information to those who we believe reasonably need to come into contact with that information in order to carry out their jobs.
5.2 The data that we collect from you may be transferred to, and stored at, a destination outside the European Economic Area (EEA). It may also be processed by staff operating outside the EEA who work for us, one of our associated companies or a third party engaged by us. By submitting your personal information to us, you agree to such transfer, storing or processing. We will take all steps reasonably necessary to ensure that your personal information is treated securely at all times and in accordance with this Privacy Policy.
5.3 Unfortunately, the transmission of information via the internet is not completely secure. Although we will do our best to protect your personal information, we cannot guarantee the security of your information transmitted to our Service and any transmission is at your own risk.
5.4 By submitting your personal information to us, you agree that we may retain your information for as long as is necessary (up to 5 years)to fulfill any of the services we provide or to comply with applicable legislation, regulatory requests and relevant orders from competent courts.
6. COOKIES
6.1 We use cookies and similar technologies such as local storage within our apps to provide and optimise our Service. You can control which cookies you get and which you keep on your device through your browser settings. Unless you have adjusted your browser settings so that it will refuse our cookies, our system will issue cookies when you visit our website. However, if you do not accept cookies you may not be able to take advantage of many of the special features of the Service.
6.2 We use cookies to keep track of the pages you and other users have been to on our Service. Cookies enable to recognise you and remember important information that will make your use of our Service more convenient (eg by remembering your user preferences).
6.3 All of the major browsers offer tips and guidance for managing the cookies available on your browser. There are also lots of different third party browser plugins and extensions available which you can download to make it easier to see and control your cookies.
6.4 You can find out more about internet advertising by visiting the following websites: www.allaboutcookies.org, www.yourchoicesonline.eu, and www.networkadvertising.org. Some of these sites enable you to opt out of online behavioural advertising and other tracking cookies (in addition to the control settings on your browser).
7. LINKS
Our Service may contain links to and from other websites and services. We are not responsible for the privacy practices or the content of any third party sites. Please check the individual privacy policy of any such websites or services before you submit any personal information to them.
8. ADVERTISERS
8.1 We may from time to time use third party advertisers or sponsors on our Service. In the event that we do so we will not disclose identifiable information about individuals but we may provide them with aggregated information about our users. We may also use such aggregated information to help advertisers reach the kind of audience they want to target (for example, men in London). We may make use of the personal information we have collected from you to enable us to comply with our advertisers' and sponsors' wishes by displaying their advertisement to that target audience.
9. KEEPING YOUR ACCOUNT SECURE
9.1 Where we have given you (or where you have chosen) a password which enables you to access certain parts of the Service, you are responsible for keeping this password confidential and you are responsible for any misuse of such information. You must change your password on a regular basis and must not share your password with anyone.
9.2 You are solely responsible for the security and confidentiality of your account. Please ensure that you do not allow anyone else to access the Service in your name and sign off after you have finished accessing your account.
9.3 You are responsible for all orders, and for the accuracy of all information, sent via the internet using your user ID, password or any other personal identification used to identify you on the Services.
9.4 You will be liable to us for all orders or transactions placed by use of your user ID and password, even if such use might be wrongful. We will not be liable to you for any loss that you may incur as a result of misuse of your user ID and password, and we accept no liability resulting from its unauthorised use, whether fraudulent or otherwise.
10. YOUR RIGHTS
You have the right to ask us not to process your personal information for marketing, analytics or other purposes.
You may ""opt out"" from collection of your information by contacting us at: support@granite-isle.example.
11. ACCESS TO INFORMATION
You have the right to access information held about you. Your right of access can be exercised in accordance with the Republic of Lithuania Law on Legal Protection of Personal Data. Any access request may be subject to a small administrative fee to meet our costs in providing you with details of the information we hold about you. Contact us at: support@granite-isle.example for details.
12. CHANGES TO OUR PRIVACY POLICY
We occasionally modify our Privacy Policy and any changes we may make to it in the future will be posted on this page and, where appropriate, notified to you by e-mail or other message.
UAB Granite Isle
Example st. 1, Vilnius, Lithuania";
                    // Lithuanian gets its own translation of the privacy text. Any locale not
                    // named in this inner switch falls to the English default above.
                    case EGameLocale.LT:
                        // The typographic quote marks in this literal are ordinary characters that
                        // need no doubling. Only the straight ASCII quote has to be escaped in a
                        // verbatim string.
                        return
@"Mums svarbus Jūsų asmeninės informacijos saugumas. Privatumo politika skirta padėti Jums jaustis užtikrintiems dėl savo informacijos privatumo ir saugumo prisijungus prie bet kurio „GI“ žaidimo, programos arba kito skaitmeninio turinio (toliau – Paslaugos).
Naudodamiesi mūsų Paslaugomis, sutinkate, kad rinktume ir naudotume Jūsų asmeninę informaciją pagal šios Privatumo politikos nuostatas. Jei nesutinkate su Privatumo politikos sąlygomis, prašom neteikti mums jokios informacijos ir nesinaudoti Paslaugomis.
Ši Privatumo politika (kartu su Naudojimo sąlygomis) yra pagrindas, kuriuo remdamiesi apdorojame bet kokią iš Jūsų surinktą arba naudojantis Paslaugomis Jūsų pateiktą asmeninę informaciją.
Jei turite klausimų arba pasiūlymų, susijusių su mūsų Privatumo politika, prašom su mumis susisiekti elektroniniu paštu: support@granite-isle.example.
Šioje Privatumo politikoje „GI“, „mes“, „mūsų“, „mus“ reiškia UAB „Granite Isle“, o „Jūs“, „Jūsų“ reiškia Jus kaip mūsų Paslaugų naudotoją.
1.AMŽIAUS REIKALAVIMAS
Mes sąmoningai nerenkame asmeninės informacijos iš jaunesnių nei 18 metų amžiaus asmenų. Jei esate jaunesnis nei 18 metų amžiaus, prašom mums neteikti jokios asmeninės informacijos.
2.INFORMACIJA, KURIĄ GALIME IŠ JŪSŲ RINKTI
2.1.Galime rinkti ir apdoroti toliau nurodytą informaciją apie Jus:
2.1.1.Informacija, kurią pateikiate registruodamiesi gauti mūsų Paslaugas.
2.1.2.Informacija, kurią skelbiate savo naudotojo profilyje arba kurią skelbiate žaidimo žinučių lentose. Prašom atkreipti dėmesį, kad informacija, kurią savanoriškai viešinate savo naudotojo profilyje arba kurią atskleidžiate skelbdami komentarus, bus viešai prieinama ir kiti ją galės matyti. Mes neatsakome už jokią informaciją, kurią savanoriškai pasirenkate viešinti atlikdami tokius ir (arba) kitus aiškius veiksmus.
2.1.3.Informacija, kuria leidžiate su mumis dalytis trečiajai šaliai (pvz., „Facebook“ socialiniame tinkle), tokia kaip Jūsų elektroninio pašto adresas arba kita Jus identifikuojanti informacija.
2.1.4.Susirašinėjimas arba jo istorija, jei su mumis kontaktuojate.
2.1.5.Jūsų užpildytos apklausos.
2.1.6.Jūsų neidentifikuojantys statistiniai duomenys apie Jūsų naršymo veiksmus ir modelius. Tai informacija apie Jūsų kompiuterį ir naudojimąsi Paslaugomis, įskaitant (kai yra) Jūsų IP adresą, unikalų mobiliojo prietaiso identifikavimo numerį (UDID), tarptautinį mobiliosios įrangos identifikavimo numerį (IMEI), „Android“ identifikavimo numerį, prietaiso MAC adresą, socialinės platformos identifikavimo numerį, reklamos identifikavimo numerį „Android“ platformai, identifikavimo numerį reklamos skelbėjams (IDFA) ir identifikavimo numerį pardavėjams (IDFV) „iOS“ platformai, OPEN UDID, ODIN, naršyklės informaciją, operacinę sistemą, laiko žymas, puslapius, kurių ieškote, parsisiųstas programas, srauto duomenis, vietos duomenis, žiniatinklio dienoraščius ir kitus komunikacijos duomenis bei Jums prieinamus išteklius.
3.KAIP NAUDOJAME JŪSŲ INFORMACIJĄ
3.1.Turimą informaciją apie Jus naudojame:
3.1.1.siekdami užtikrinti, kad Paslaugos būtų teikiamos efektyviausiu Jums ir Jūsų prietaisui būdu;
3.1.2.kad nustatytume, kai naudojatės Paslaugomis;
3.1.3.siekdami atsakyti į Jūsų klausimus ir pagerinti Paslaugas;
3.1.4.kad perspėtume jus apie Paslaugų pakeitimus;
3.1.5.kad pateiktume Jums naujinius ir kitą informaciją apie specialiuosius pasiūlymus ir naujus Paslaugų ypatumus;
3.1.6.rinkodaros tikslais, jei Jūs su tuo sutinkate neišjungdami šios nuostatos savo prietaise (peržiūrėkite prietaiso nuostatas) arba neatšaukdami savo sutikimo per mus.
4.KAIP DALIJAMĖS JŪSŲ INFORMACIJA
4.1.Galime dalytis Jūsų asmenine informacija su trečiosiomis šalimis toliau nurodytomis aplinkybėmis:
4.1.1.rinkodaros tikslais;
4.1.2.su kitais „Granite Isle“ įmonių grupės nariais, savo partneriais ir paslaugų teikėjais tam tikrų paslaugų aspektų tvarkymo arba administravimo ir analitiniais tikslais, kad jie padėtų mums kurti naujas paslaugas;
4.1.3.siekdami apsaugoti savo arba kitų Paslaugų naudotojų teises, turtą arba užtikrinti savo arba jų saugumą;
4.1.4.kai įstatymas įpareigoja arba leidžia mums tai daryti;
4.1.5.jei mus (arba iš esmės visą mūsų turtą) įsigyja trečioji šalis; tokiu atveju mūsų turima asmeninė informacija apie Jus bus perleidžiamo turto dalis.
Visą informaciją apie tai, kaip naudotojai naudojasi mūsų Paslaugomis, galime perduoti trečiosioms šalims, tačiau tai neapima informacijos, pagal kurią būtų galima Jus identifikuoti.
5.KUR SAUGOME JŪSŲ INFORMACIJĄ
5.1.Imamės tinkamų organizacinių ir techninių priemonių Jūsų asmeninei informacijai apsaugoti. Prieigą prie Jūsų asmeninės informacijos suteikiame tik tiems, kuriems, mūsų nuomone, pagrįstai reikia ją gauti tam, kad atliktų savo darbą.
5.2.Duomenys, kuriuos iš Jūsų renkame, gali būti perduoti ir laikomi už Europos ekonominės erdvės (EEE) ribų. Taip juos gali apdoroti darbuotojai, dirbantys mums už EEE ribų vienoje iš su mumis susijusių bendrovių arba mūsų pasamdytai trečiajai šaliai. Pateikdami savo asmeninę informaciją, sutinkate, kad informacija būtų taip perduota, saugoma arba apdorojama. Imsimės visų pagrįstai reikalingų priemonių, siekdami užtikrinti, kad su Jūsų asmenine informacija visada būtų elgiamasi saugiai ir nepažeidžiant šios Privatumo politikos.
5.3.Deja, informacijos perdavimas internetu nėra visiškai saugus. Nors mes dedame visas pastangas, kad apsaugotume Jūsų asmeninę informaciją, negalime garantuoti, kad naudojantis mūsų Paslaugomis perduodama informacija bus perduota saugiai, ir paliekame tai Jūsų rizikai.
5.4.Teikdami mums asmeninę informaciją, sutinkate leisti mums ją saugoti tiek, kiek mums reikės (iki 5 metų), kad galėtume teikti paslaugas arba laikytis atitinkamų teisės aktų, reguliavimo reikalavimų ir kompetentingų teismų nutarčių.
6.SLAPUKAI
6.1.Kad galėtume teikti ir optimizuoti Paslaugas, naudojame slapukus ir panašias technologijas, tokias kaip vietos saugyklos mūsų programose. Keisdami naršyklės nuostatas, galite kontroliuoti, kokius slapukus priimate ir kokius laikote savo įrenginyje. Jei nepakeitėte savo naršyklės nuostatų, kad slapukai būtų atmetami, mūsų sistema išsaugos slapukus Jūsų prietaise, kai apsilankysite mūsų interneto svetainėje. Tačiau jei nepriimate slapukų, gali būti, kad negalėsite pasinaudoti daugybe specialių Paslaugų ypatumų.
6.2.Slapukai leidžia sekti puslapius, kuriuose Jūs ir kiti naudotojai lankėsi naudodamiesi mūsų Paslaugomis. Slapukai leidžia Jus atpažinti ir išsaugoti svarbią informaciją, o tai padės Jums patogiau naudotis mūsų Paslaugomis (pvz., įsimenamos Jūsų naudotojo nuostatos).
6.3.Naudojantis visomis pagrindinėmis naršyklėmis, galima gauti patarimų ir rekomendacijų, kaip tvarkyti naršyklėje naudojamus slapukus. Be to, yra daugybė įvairių trečiųjų šalių įskiepių ir plėtinių, kuriuos galite parsisiųsti, kad lengviau pamatytumėte ir kontroliuotumėte slapukus.
6.4.Daugiau informacijos apie interneto reklamą rasite apsilankę šiose interneto svetainėse: www.allaboutcookies.org, www.yourchoicesonline.eu ir www.networkadvertising.org. Kai kuriose iš šių svetainių galima atsisakyti interneto vartotojų veikla pagrįstos reklamos ir kitų sekti naudojamų slapukų (papildomai šalia Jūsų naršyklės nuostatų).
7.NUORODOS
Mūsų Paslaugose gali būti nuorodų į kitas interneto svetaines ir paslaugas arba Paslaugos gali būti pasiekiamos per kitose svetainėse esančias nuorodas ir paslaugas. Mes neatsakome už trečiųjų šalių tinklalapių privatumo praktiką arba turinį. Prieš pateikdami asmeninę informaciją, patikrinkite šių interneto svetainių privatumo politiką arba paslaugas.
8.REKLAMOS SKELBĖJAI
8.1.Teikdami Paslaugas, kartkarčiais galime naudotis trečiųjų reklamos skelbėjų arba rėmėjų paslaugomis. Tokiu atveju neatskleisime identifikuojamosios informacijos apie asmenis, tačiau galime jiems pateikti apibendrintą informaciją apie visus savo naudotojus. Be to, galime naudoti tokią apibendrintą informaciją, kad padėtume reklamos skelbėjams pasiekti savo tikslinę auditoriją (pavyzdžiui, Londono vyrus). Galime naudotis iš Jūsų surinkta asmenine informacija, kad įgyvendindami reklamos skleidėjo ir rėmėjo pageidavimus pateiktume jų reklamą tikslinei auditorijai.
9.JŪSŲ PASKYROS SAUGUMO UŽTIKRINIMAS
9.1.Suteikėme Jums (arba Jūs pasirinkote) slaptažodį, kuriuo galima prisijungti ir naudotis tam tikromis Paslaugų dalimis. Jūs atsakote už šio slaptažodžio konfidencialumą bei už tai, kad šia informacija būtų naudojamasi tinkamai. Privalote reguliariai pasikeisti slaptažodį ir negalite juo su niekuo dalytis.
9.2.Jūs išimtinai atsakote už savo paskyros saugumą ir konfidencialumą. Įsitikinkite, kad neleidžiate kitiems asmenims prisijungti prie Paslaugų savo vardu, ir atsijunkite baigę darbą savo paskyroje.
9.3.Jūs atsakote už visus užsakymus bei informacijos, atsiųstos internetu naudojantis Jūsų identifikavimo duomenimis, slaptažodžiu arba kita asmenine informacija, identifikuojančia Jus kaip paslaugų naudotoją, tikslumą.
9.4.Jūs atsakote mums už visus pateiktus užsakymus arba sandorius, sudarytus naudojantis savo identifikavimo duomenimis ir slaptažodžiu, net jei jie neteisingi. Mes neatsakome už nuostolius, kuriuos Jūs galite patirti dėl netinkamo savo identifikavimo duomenų ir slaptažodžio naudojimo, bei neprisiimame atsakomybės neteisėto jų naudojimo, sukčiavimo ir kitais atvejais.
10.JŪSŲ TEISĖS
Turite teisę pareikalauti, kad neapdorotume Jūsų asmeninės informacijos rinkodaros, analizavimo ir kitais tikslais.
Galite neleisti rinkti savo informacijos susisiekę su mumis: support@granite-isle.example.
11.PRIEIGA PRIE INFORMACIJOS
Turite teisę susipažinti su laikoma informacija apie save. Savo teisę galite įgyvendinti Lietuvos Respublikos asmens duomenų įstatyme nustatyta tvarka. Pateikus prašymą susipažinti su informacija, gali būti taikomas mažas administravimo mokestis, skirtas padengti mūsų išlaidas, kurias patiriame teikdami Jums išsamius duomenis apie mūsų turimą informaciją apie Jus. Išsamesnę informaciją galite gauti susisiekę su mumis el. paštu: support@granite-isle.example.
12.MŪSŲ PRIVATUMO POLITIKOS PAKEITIMAI
Kartais keičiame savo Privatumo politiką. Visi būsimi pakeitimai bus skelbiami šiame puslapyje bei tam tikrais atvejais apie juos Jums bus pranešama elektroninio pašto arba kitokia žinute.
UAB „Granite Isle“
Pavyzdžio g. 1, Vilnius, Lietuva";
                    // Russian is the other locale with its own privacy text. It is returned as-is,
                    // with no token expansion and no lookup in the table.
                    case EGameLocale.RU:
                        // Like the other legal literals, this Russian text is plain display data,
                        // so changing its wording needs no code change elsewhere.
                        return
@"Нам важна безопасность ваших персональных данных. Настоящая Политика конфиденциальности разработана для того, чтобы вы были уверены в том, что ваши данные находятся под защитой, когда вы используете или заходите в любую игру, приложение или иной цифровой контент «ГИ» («Услуги»).
Используя наши Услуги, вы даете согласие на сбор и обработку ваших персональных данных в соответствии с настоящей Политикой конфиденциальности. Если вы не согласны с условиями настоящей Политики конфиденциальности, пожалуйста, не предоставляйте нам никакую информацию и не используйте Услуги.
Настоящая Политика конфиденциальности (в совокупности с Условиями использования) устанавливает правила, на основании которых мы обрабатываем персональные данные, которые мы получаем от вас или которые вы предоставляете нам через Услуги.
Если у вас есть вопросы или предложения касательно нашей Политики конфиденциальности, свяжитесь с нами по адресу: support@granite-isle.example.
В настоящей Политике конфиденциальности термины «ГИ»/«мы»/«наш»/«нас» означают ЗАО «Гранит Айл» (UAB Granite Isle), а «вы»/ «ваш» означают вас как пользователя наших Услуг.
1. ВОЗРАСТНЫЕ ОГРАНИЧЕНИЯ
Мы не собираем намеренно персональные данные детей до 18 лет. Если вам меньше 18 лет, пожалуйста, не предоставляйте нам никакие персональные данные.
2. ПЕРСОНАЛЬНЫЕ ДАННЫЕ, КОТОРЫЕ МЫ МОЖЕМ СОБИРАТЬ
2.1 Мы можем собирать и обрабатывать следующие данные о вас:
2.1.1 данные, которые вы предоставляете при регистрации в наших Услугах;
2.1.2 данные, которые вы публикуете в вашем профиле пользователя или которые вы размещаете на внутриигровых форумах. Обратите внимание, что те данные, которые вы отмечаете в вашем профиле пользователя как публичные или которые вы раскрываете при размещении комментариев, будут доступны для просмотра другим пользователям. Мы не несем никакой ответственности за данные, которые вы добровольно размещаете в открытом доступе в результате подобных и/или иных явных действий;
2.1.3 данные (такие как ваш адрес электронной почты или иные данные, которые могут идентифицировать вас лично), которые по вашему согласию нам передает третья сторона (например, социальная сеть, такая как Facebook);
2.1.4 корреспонденцию или ее копии, в случае вашего обращения к нам;
2.1.5 пройденные вами опросы;
2.1.6 статистические данные о действиях и тенденциях просмотра веб-страниц, которые не идентифицируют вас лично. К таким данным относятся данные о вашем компьютере и использовании вами наших Услуг, в том числе (если применимо) Ваш IP-адрес, уникальный идентификатор устройства (UDID), международный идентификатор мобильного оборудования (IMEI), Android ID, MAC-адрес устройства, ID социальной сети, рекламный ID для платформы Android, рекламный идентификатор IDFA и ID для продавцов (IDFV) для платформы iOS, OPEN UDID, ODIN, информацию браузера, тип операционной системы, временные метки, страницы, к которым Вы обращались, данные о скачанных приложениях, трафике, местоположении, веблогах и других коммуникационных данных, а также о посещаемых вами ресурсах.
3. КАКИМ ОБРАЗОМ МЫ ИСПОЛЬЗУЕМ ВАШИ ПЕРСОНАЛЬНЫЕ ДАННЫЕ
3.1 Мы используем данные о вас следующим образом:
3.1.1 для обеспечения оптимальной работы Услуг для вас и вашего устройства;
3.1.2 для вашей идентификации при использовании Услуг;
3.1.3 для того, что отвечать на ваши вопросы и улучшать Услуги;
3.1.4 для уведомления об изменениях в работе наших Услуг;
3.1.5 для того чтобы предоставить вам информацию об обновлениях и других специальных предложениях и новых возможностях наших Услуг; и
3.1.6 в рекламных целях, если вы даете на это согласие, оставив эту опцию в настройках вашего устройства (см. настройки вашего устройства); вы можете отозвать свое согласие, связавшись с нами.
4. КОМУ МОГУТ БЫТЬ ПЕРЕДАНЫ ВАШИ ПЕРСОНАЛЬНЫЕ ДАННЫЕ
4.1 Мы можем передавать ваши персональные данные третьим сторонам в следующих случаях:
4.1.1 в рекламных целях;
4.1.2 другим компаниям группы компаний «Гранит Айл» (Granite Isle), нашим партнерам и поставщикам услуг в следующих целях: для управления или администрирования определенных аспектов наших Услуг; для целей анализа; для совершенствования наших услуг;
4.1.3 для защиты прав, собственности или безопасности нас или других пользователей Услуг;
4.1.4 в случаях когда мы обязаны или нам разрешено это законом; или
4.1.5 если нас (или фактически все наши активы) приобретает третья сторона, и в этом случае персональные данные наших пользователях, которыми мы владеем, будут одним из передаваемых активов.
Мы можем передавать третьим лицам обобщенную информацию касательно того, как наши пользователи используют наши Услуги, но в такую информацию не входят данные, позволяющие идентифицировать вас лично.
5. ГДЕ МЫ ХРАНИМ ВАШИ ПЕРСОНАЛЬНЫЕ ДАННЫЕ
5.1 Мы предпринимаем соответствующие организационные и технические меры для защиты персональных данных, которыми мы располагаем. Доступ к вашим персональным данным получают только те лица, которые, по нашему убеждению, действительно должны ознакомиться с ними в рамках осуществления своей трудовой деятельности.
5.2 Информация, которую мы получаем от вас, может быть передана и может храниться в месте, находящемся за пределами Европейской экономической зоны ( ЕЭЗ). Она также может обрабатываться нашими сотрудниками, а также сотрудниками одной из наших дочерних компаний или привлеченной нами третьей стороной, работающими за пределами ЕЭЗ. Передавая нам свои персональные данные, вы даете согласие на такую передачу, хранение или обработку. Мы предпримем все разумные меры, необходимые для обеспечения сохранности ваших персональных данных во всех перечисленных случаях в соответствии с настоящей Политикой конфиденциальности.
5.3 К сожалению, передача информации через интернет не может быть абсолютно безопасной. Несмотря на то, что мы предпринимаем все меры для защиты ваших персональных данных, мы не можем гарантировать защиту вашей информации, переданной нам внутри наших Услуг, и вы принимаете на себя риски такой передачи.
5.4 Передавая нам свои персональные данные, вы соглашаетесь с тем, что мы будем хранить ваши данные так долго, как это будет необходимо (до 5 лет) для того, чтобы обеспечить работу любых из предоставляемых нами услуг или для выполнения применимого законодательства, запросов и соответствующих распоряжений судов компетентной юрисдикции.
6. COOKIE-ФАЙЛЫ
6.1 Мы используем cookie-файлы и похожие технологии, такие как локальное хранение в наших приложениях для обеспечения и оптимизации работы наших Услуг. В настройках браузера вы можете отметить, какие cookie-файлы вы получаете и какие вы храните на вашем устройстве. При посещении нашего сайта система будет отправлять cookie-файлы, если только вы не отключили такую возможность в настройках вашего браузера. Тем не менее, если вы не принимаете cookie-файлы, многие особые возможности Услуг могут быть для вас недоступны.
6.2 Мы используем cookie-файлы для отслеживания страниц, которые вы и другие пользователи посетили на наших Услугах. Cookie-файлы позволяют идентифицировать вас и сохранить важные данные для удобства пользования нашими Услугами (например, сохранив ваши пользовательские настройки).
6.3 Все основные браузеры предлагают советы и руководство по управлению cookie-файлами, доступными в вашем браузере. Также существует огромное количество различных сторонних плагинов и расширений для браузера, которые Вы можете скачать для упрощения просмотра и управления вашими cookie-файлами.
6.4 Больше информации об интернет-рекламе Вы найдете нас следующих сайтах: www.allaboutcookies.org, www.yourchoicesonline.eu, и www.networkadvertising.org. Некоторые из этих сайтов позволяют вам отказаться от использования поведенческого онлайн-маркетинга и других отслеживающих cookie-файлов (в дополнение к настройкам контроля вашего браузера).
7. ССЫЛКИ
Наши Услуги могут содержать ссылки, с других сайтов и сервисов, а также ведущие на другие сайты и сервисы. Мы не несем ответственность за порядок использования персональных данных или содержание сторонних сайтов. Пожалуйста, проверьте политику использования персональных данных подобных веб-сайтов и сервисов перед отправкой им любых персональных данных.
8. РЕКЛАМОДАТЕЛИ
8.1 Время от времени мы можем привлекать в наши Услуги сторонних рекламодателей или спонсоров. В таком случае мы не раскрываем никакую информацию, позволяющих идентифицировать конкретных пользователей, но мы можем предоставить им обобщенную информацию о наших пользователях. Мы также можем использовать такую обобщенную информацию для того, чтобы помочь рекламодателям связаться с той аудиторией, на которую они ориентируются (например, мужчины из Лондона). Мы можем использовать персональные данные, полученные от вас, чтобы удовлетворить запрос наших рекламодателей или спонсоров на показ их рекламы такой целевой аудитории.
9. ОБЕСПЕЧЕНИЕ ЗАЩИТЫ ВАШЕГО АККАУНТА
9.1 В случаях, когда вам предоставляется (или в случаях когда вы выбрали) пароль, предоставляющий вам доступ к некоторым видам Услуг, вы несете ответственность за обеспечение безопасности этого пароля, а также за любое ненадлежащее использование подобных данных. Вы должны регулярно менять пароль и не сообщать его никому.
9.2 Вы несете полную ответственность за защиту и конфиденциальность вашего аккаунта. Пожалуйста, убедитесь в том, что вы не предоставляете никому доступ в Услуги от вашего имени и выходите из системы после работы с вашим аккаунтом.
9.3 Вы несете ответственность за все заказы, а также за точность информации, отправленной через интернет с использованием вашего ID пользователя, пароля или иных средств персональной идентификации, используемой для вашей идентификации в Услугах.
9.4 Вы несете ответственность перед нами за все заказы или транзакции, совершенные с использованием вашего ID пользователя и пароля, даже если такое использование было ошибочным. Мы не несем никакой ответственности перед вами за любой урон, который вы можете получить вследствие ненадлежащего использования вашего ID пользователя и пароля, и мы не принимаем на себя обязательства, возникающие из такого незаконного использования, как в мошеннических, так и в иных целях.
10. ВАШИ ПРАВА
Вы имеете право отправить нам запрос на прекращение использования ваших персональных данных для маркетинговых, аналитических или иных целей.
Вы можете отказаться от сбора ваших данных, связавшись с нами по адресу: support@granite-isle.example.
11. ДОСТУП К ДАННЫМ
Вы имеете право на доступ к хранящимся данным о вас. Ваше право доступа может быть осуществлено в соответствии с Законом Литвы о правовой защите персональных данных. Любой запрос на доступ может потребовать уплаты небольшого административного взноса для оплаты наших расходов при предоставлении вам сведений об имеющихся у нас данных о вас. Для дополнительной информации свяжитесь с нами: support@granite-isle.example.
12. ИЗМЕНЕНИЯ НАШЕЙ ПОЛИТИКИ КОНФИДЕНЦИАЛЬНОСТИ
Время от времени мы вносим изменения в нашу Политику конфиденциальности, и любые изменения, которые мы можем в будущем внести в нее, будут опубликованы на этой странице, и если применимо, вы получите уведомление об этом по электронной почте или иным образом.
ЗАО «Гранит Айл» (UAB Granite Isle)
Литва, Вильнюс, ул. Пример, 1 (Example st. 1, Vilnius, Lithuania)";
                }
            // Terms of service follow the same per-locale layout as the privacy text: LT and RU
            // have their own literals and all other locales get English. Control cannot fall into
            // this label from the case above, because every path there ends in a return.
            case "TermsOfServiceInfo":
                // The locale is read again here rather than shared with the privacy branch, since
                // only one branch runs per call.
                switch (Global.Helper.GetCurrentGameLocale())
                {
                    // As with the privacy text, the default label placed first still applies only
                    // when the locale is neither LT nor RU.
                    default:
                        // This English literal uses doubled quotes for its straight-quoted terms
                        // and also contains typographic quotes. Both forms are emitted as ordinary
                        // characters in the returned string.
                        return
@"""Granite Isle"" UAB , is a part of Granite Isle group of companies, legal address: Example g. 1, LT-00001 Vilnius, the Republic of Lithuania (“GI” or “we”), is engaged in software development and publishing and for good and valuable consideration set forth herein, makes available to you (“you” or “User”) proprietary digital content: games and other interactive and/or entertainment content, accessible through various platforms, including, applications stores, social networks, standalone web sites, downloadable client software, any respective updates thereof, and any virtual items you purchase within our software (collectively, our ""Games"").
Section 1. Acceptance of terms and conditions
Acceptance of these Terms and Conditions of Use (""Terms"") creates a binding agreement between you and GI and regulates the use of Games, and other services, such as forums and support systems (collectively, our ""Services"").
By downloading an application, or game client, or accessing one of our Games through a web site or social network, or registering in our systems, you accept these Terms and our Privacy Policy, which is incorporated herein by reference. Your relationship with GI will be subject to these and only these Terms and our Privacy Policy.
Binding agreement may also be concluded between us, and a person other than User, but for the benefit of the latter (contract to the benefit of third party). This shall be the case, if a payer wishes to acquire a virtual item for the User. In such circumstances, only the User may demand respective consideration from us.
Application stores and platforms may provide their own legal documents that apply to your relationship with these stores and platforms.
You represent that you are 18 years or older. If you do not meet age the given age requirement, you may play our Games only if you have been granted a proper consent by parent(s) or legal guardian who thereby subject to these Terms. Moreover, we may require and adequate evidence of such consent at any time.
PLEASE READ PRIVACY POLICY AND THESE TERMS CAREFULY BEFORE STARTING USING OUR GAMES. FOR EXAMPLE, SECTION 4 HEREOF CONTAINS IMPORTANT INFORMATION ABOUT YOUR RIGHT TO WITHDRAW.
GI reserves the right at any time to modify these Terms and Privacy Policy, and to impose new or additional terms and conditions on your participation in our Games. You should check this web page for new versions periodically. You may object to the changes within two weeks from the date of publication of respective changes, by contacting our support team (please see Section 3 for more detailed information on how to reach us). If you do not object within two weeks, the changes shall be deemed accepted by you. If you object, we may terminate the agreement with you in accordance with Section 6 hereof.
Section 2. Ownership and license
GI hereby grants you a non-exclusive, non-transferable, non-sublicensable, revocable limited license to access our Games and to download and install client mobile and desktop applications for this purpose, for your non-commercial entertainment use only, provided that you are in compliance with these Terms. Your license confers no title or ownership in the Games; they are licensed, not sold, to you. Your license to each Game that you access is subject to your prior acceptance of these Terms and your compliance with Section 5 - Acceptable use policy (“AuP”). No portion of the Services may be reproduced in any form or by any means, except as expressly permitted in these Terms. You agree not to modify, rent, lease, loan, sell, distribute, publicly perform or display, transmit or otherwise communicate, adapt, publish the Games in any manner. Any attempt to do so is a violation of the intellectual property and other rights of GI and its licensors. You may not use our trademarks, any and all Game content apart of our Games, which includes, without limitations, artwork, music, trade dress, or User generated content of other’s, without our prior written consent. The foregoing grant of license shall be automatically revoked as of the moment that any of the foregoing conditions are no longer met by you.
You may not copy (except as expressly permitted by these Terms), decompile, reverse-engineer, disassemble, attempt to derive the source code of Games, modify, or create derivative works based on our Games, any updates, or any part thereof (except as and only to the extent that any foregoing restriction is prohibited by applicable law).
Except for use of the Games as permitted herein, any other use of Games, or any respective parts is strictly prohibited and infringes our intellectual property rights and may subject you to civil and criminal penalties, including possible monetary damages. Rights to trademarks, Games and all associated content, are reserved to their respective owners and protected by Lithuanian and International copyright, design, patent, and trademark laws, international conventions, and other laws protecting intellectual property and related proprietary rights. You may not copy or download any content of our Services, unless we expressly authorized you to do so. You may not remove, obscure, or alter copyright, patent, trademark, or other proprietary rights notices affixed to Services.
We agree to enable you to contribute User generated content (“UGC”) – photos, music, artwork and texts, and in exchange, when you contribute UGC to us, you expressly grant to GI a non-exclusive, perpetual, royalty-free, worldwide, complete and irrevocable right to quote, use, reproduce, modify, transmit or by other ways communicate, create derivative works of, print, sublicense, publicly display and perform UGC, or any portion thereof, in any manner, on any medium, whether now known of hereafter devised, without notice, payment or attribution of any kind to you or any third party. You grant us all licenses, consents and clearances to enable GI to use UGC for such purposes.
Section 3. Games and participation
You can find information about our Games, their features, gameplay, functions and system requirements on our web site, on application stores and on other platforms. We are constantly developing our Services in consideration of User interest, and therefore, we may replace, add or exclude, alter and modify our Games and their characteristics at any time. Our Games can only be used in the currently valid versions and GI is under no obligation to continue providing either support or updates for versions of a Game that are not up-to-date.
IMPORTANT NOTICE: YOU HEREBY EXPRESSLY CONSENT AND ACKNOWLEDGE YOUR RESPONSIBILITY FOR ANY INTERNET CONNECTION FEES THAT YOU INCUR WHEN ACCESSING OUR SERVICES. THIRD-PARTY TRANSACTION FEES MAY APPLY TO YOUR IN-GAME PURCHASES: PLEASE REFER TO THEN-CURRENT RULES OF PAYMENT PROVIDER(S) YOU MAY SELECT.
You can contact our support team through our web site, by using this link, and, you can send us an e-mail to: support@granite-isle.example at any time. We do not provide telephone support at the moment.
We aim to improve your usage experience and may add new or remove existing features and content in our Games, but we will only do so taking into consideration and balancing User interests. For reasons that include, without limitation, system security, stability, and multiplayer interoperability, we may need to update, create new versions of or otherwise enhance Games and accordingly, the system requirements to participate in Games may change over time. You consent to such automatic updating.
You understand that GI’s introduction of various technologies may not be consistent across all platforms and that the performance of our Games may vary, depending on your computer and other equipment.
Maintenance may affect availability of our Games, and will only happen in due consideration of User interests. Downtimes may also be caused by technical problems beyond our control.
Our Games are free to play, but you may purchase virtual items in our Games to speed up gameplay and gaming progress by spending real money (“Virtual Items”). Means of payment may vary; depending on which application stores or platform you make your purchase in. Without prejudice to Section 4 below, Virtual Items cannot be exchanged into real money or refunded. You understand that you do not own Virtual Items, but acquire a limited license to use Virtual Items according to the specific Game’s gameplay; therefore, the right to use any Virtual Item is conditional to these Terms. No entitlement exists to use Virtual Items for a minimum period of time, unless the description of Virtual Item specifies a particular minimum period of time.
You agree that GI reserves the right to manage, regulate, control, modify and/or eliminate, game elements (which may, among other things, make Virtual Items substantially more valuable, effective or functional, or less valuable, effective or functional, more common or less common, or eliminated entirely) – for purposes of gameplay and multiplayer balancing. All Virtual Items remain our property.
Games may contain advertising of third-party products and services. GI disclaims any responsibility for content of such advertising that is not a part of our Games. If you wish to opt-out from receiving and/or viewing ads, you may inform GI by sending us an email to: support@granite-isle.example
Section 4. Right to withdraw
If you are located at one of the European Union member states, you have the right to withdraw from any purchase made from us within 14 days without giving any reason. The withdrawal period will expire after 14 days from the day when the purchase in question is made.
To exercise the right of withdrawal, you need to inform us (“Granite Isle” UAB, Example g. 1, LT-00001 Vilnius, the Republic of Lithuania, support@granite-isle.example) of your decision to withdraw from this User Agreement by explicitly communicating so (e.g. a letter sent by post, fax or e- mail). You may use the model withdrawal form below, but it is not obligatory. Model withdrawal form:
- To Granite Isle UAB,Example g. 1, LT-00001 Vilnius, the Republic of Lithuania :
- I hereby give notice that I withdraw from my contract for the following: [INSERT ORDER ID, ITEM]
- Ordered on [INSERT DATE] / received on [INSERT DATE]
- Name of consumer
- E-mail address of consumer
- Date
To meet the withdrawal deadline, you should contact us before the withdrawal period has expired.
In the event that the statutory right of withdrawal is effectively exercised, we shall provide you a refund, without undue delay and in any event not later than 14 days from the day on which we are informed about your decision to withdraw. GI shall use the same means of payment, through which we have received respective transaction. If the latter is unachievable for any reason, upon written instructions of payment beneficiary, the reimbursement shall be made by means of a wire transfer to designated account.
YOU DO NOT HAVE A RIGHT TO WITHDRAW FROM A TRANSACTION OR OBTAIN A REFUND ONCE DELIVERY OF DIGITAL CONTENT HAS STARTED, AT THIS POINT YOUR TRANSACTION IS FINAL. YOU AGREE THAT DELIVERY OF DIGITAL CONTENT COMMENCES AT THE MOMENT THE DIGITAL CONTENT (eg. VIRTUAL ITEM) IS ADDED TO YOUR ACCOUNT OR INVENTORY OR OTHERWISE MADE ACCESSIBLE TO YOU FOR DOWNLOAD OR USE.
Section 5. Acceptable use policy
UGC policy. You may not submit UGC that is (i) offensive, unlawful, obscene, defamatory, libelous, threatening, abusive, inappropriate, pornographic, harassing, hateful, or otherwise unlawful or violates any law; (ii) fraudulent or misrepresentative; (iii) protected by any applicable copyright laws, trade secret or that otherwise infringe the privacy rights, property rights, or any other rights of any person; (iv) an advertisement or solicitation of business, funds, products or services; or (v) impersonating another person or invading the privacy of any third party. We reserve the right (but shall have no obligation) to decide whether any UGC that you use complies with these Terms and we may in our sole discretion remove such UGC, suspend and/or terminate agreement with the User in question.
GI is neither obliged, nor able to pre-moderate UGC and does not guarantee the accuracy, quality, or integrity of any UGC communicated via the Services. By using the Services you acknowledge and accept that you may be exposed to material you find offensive or objectionable.
Communication channels policy. Services may provide communication channels such as forums, communities, or chat areas, designed to enable you to communicate with others. GI has no obligation to monitor these communication channels but it may do so and reserves the right to review materials posted on the communication channels and to remove any materials at any time, with or without notice for any reason, at its sole discretion. GI may also terminate or suspend your access to any channels at any time, without notice, for any reason, including, but not limited to other User’s complaints concerning your use of obscene words or posting of materials that contain threats or abuses. You acknowledge that chats, postings, or materials posted by users on the channels are neither endorsed nor controlled by GI, and these communications should not be considered reviewed or approved by GI. GI will not under any circumstances be liable for any activity within communication channels, which are public and thus you have no expectation of privacy regarding your use of communication channels. GI is not responsible for information that you choose to share within communication channels.
Gaming policy. You agree that your use of the Services should be lawful and that you will comply with the usage rules. In furtherance of the foregoing, and as an example and not as a limitation, you agree not to use the Services in order to:
· post, upload, transmit or otherwise disseminate information that is obscene, indecent, vulgar, pornographic, sexual or otherwise objectionable;
· defame, libel, ridicule, mock, stalk, threaten, harass, intimidate or abuse anyone, hatefully, racially, ethnically or, in a reasonable person's view, otherwise offensive or objectionable;
· upload or transmit (or attempt to upload or transmit) files that contain viruses, Trojan horses, worms, time bombs, cancelbots, corrupted files or data, or any other similar software or programs that may damage the operation of the Services or other users' computers;
· violate the contractual, personal, intellectual property or other rights of any party including using, uploading, transmitting, distributing, or otherwise making available any information made available through the Services in any manner that infringes any copyright, trademark, patent, trade secret, or other right of any party (including rights of privacy or publicity);
· attempt to obtain passwords or other private information from others;
· improperly use support channels or complaint buttons to make false reports to GI;
· develop, distribute, or publicly inform other users of ""auto"" software programs, ""macro"" software programs or other ""cheat utility"" software program or applications;
· exploit, distribute or publicly inform others about any Game error, miscue or bug which gives an unintended advantage;
· attempt to interfere with, decipher any transmissions to or from, hack into or damage in any way the servers of GI or Granite Isle Group;
· use the Services or any part thereof for performing in-game services, such as power-leveling and item collection services, in exchange for any consideration;
· transmit unauthorized communications through the Services, including junk mail, chain letters, spam and any materials that promote malware, spyware and downloadable items;
· exercise any fraudulent/illegal activity that could lead to false payment in the Services, such as getting any advantages and/or Virtual Items without actual payments;
· transmit, make available or otherwise promote or support cheats, hacks, cracks, malicious programs, viruses or any other computer code, files or programs that have the effect of or are intended to modify, impair, disrupt, destroy, interfere with, change or limit the functionality of the Games or any portion thereof, take control of any computer software, hardware or telecommunications equipment or interrupt any user’s uninterrupted use and enjoyment of our Games;
· exercise any fraudulent/illegal activity that may lead to change of features and parameters of the Services or any parts thereof, including recovery of used advantages and/or getting additional advantages, including advantages which can be received without payments;
· create any User account by automated means or false pretenses, create more than one account per device, or use any other User account(s) for any purpose, including to circumvent a suspension or ban;
· exercise any time changes (i.e. changing time zones on your device, other change of device time for 2 days or more) that may lead to acquiring additional advantages in Games or to prolong the term of advantages;
· violate any applicable laws or regulations or promote or encourage any illegal activity including, but not limited to, hacking, cracking or distribution of counterfeit software or cheats or hacks for the Games.
If you notice any suspicious misconduct or misuse of the Services we encourage you to report it by sending us an email to: support@granite-isle.example.
Naming policy. Nicknames, clan names, and other in-game user-nameable item or entity used or created by you should not:
· be obscene, vulgar, sexually explicit, offensive, hurtful, harmful, refer to sexual acts, make inappropriate references to human anatomy or bodily functions,
· promote drugs, be profane, anti-gay, ethnically, racially or sexually offensive or impart any real-world hostility toward a specific nationality, race or religion, no name shall refer to any aspect of sexual orientation pertaining to themselves or other users under any circumstances;
violate any applicable law;
· violate intellectual property rights of any third party and/or GI;
· call for extremist and terrorist activities or justify similar activities, or bring attention to the needs of extremist and terrorist organizations, groups and persons;
· contain information discrediting or offending public officials and/or any state symbol;
· contain serial numbers for commercial software products, logins, passwords and other means for obtaining unauthorized access to fee-requiring resources on the Internet;
· contain statements or information divulging data that may represent a state or official secret or other confidential information;
· contain threats, coarse and slanderous expressions and proposals conflicting with generally recognized rules of morality and wrongfully use third party’s personal information (including, but not limited to, mentioning any addresses and telephone numbers or any other individual contact information without consent of such third party);
· consist only of numbers, names of geographical objects, political parties, well-known titles and names;
· reflect, glorify or emulate any real-world group or organization, historical events, sport team, terrorist society, criminal elements, discriminating organizations, other communities bearing a negative connotation or connection to crimes against humanity, facts of discrimination or segregation by nationality, gender or religious principle or their leaders and figureheads (this includes the use of names of real-world military, political or religious groups, religious figures);
· use the character name of another player to falsely represent his or her identity.
GI reserves the right at its own discretion to change, refuse to register nicknames, clan names, descriptions or other in-game names without giving an explanation, suspend the Services and/or terminate this Agreement in case they violate the above rules or due to other reasons. This policy may not cover all inappropriate or disallowed names. GI reserves the right to reject any name it concludes, in its sole and absolute discretion, is indecent, obscene, offensive, or that otherwise violates our naming policy or Terms. GI reserves the right to examine names on a case-by-case basis and take whatever action it deems necessary in its sole and absolute discretion. If you see a name that you feel violates our naming policy, please report it to: support@granite-isle.example.
Section 6. Termination and cancellation
The agreement between GI and User runs for an indefinite term. Either party may terminate the agreement at any time by giving 14-days notice (this requires written or electronic mail communication). You may also terminate the agreement with us with immediate effect by deleting Game from your device or from your social network applications. Your in-game progress and any other Game-related data will be deleted.
Either party may terminate the agreement for cause without giving notice. Grounds for such termination for cause include material breach of these Terms. If the User fails or GI has strong grounds to believe that he/she has failed to comply with any of the provisions of these Terms, GI without notice may: (i) terminate the agreement with the User and delete his/her account and the User will remain liable for all amounts due under his/her account up to and including the date of termination; and/or (ii) prevent the User’s further access to the Services (or any part thereof).
GI reserves the right to modify, suspend, or discontinue the Services (or any part thereof) at any time and GI will not be liable to User or any third party should it exercises such rights.
Section 7. Technical data usage
You agree that GI may collect and use technical data and related information, including but not limited to, technical information about your device, system and application software, and peripherals, which is gathered periodically to facilitate the provision of software updates, product support, and other services to you (if any) related to the Games. GI may use this information to improve its products or to provide Services to you, as long as it is in a form that does not personally identify you.
Information collected from User is subject to then-current policies of applicable social network or application store. By using the Services, you may be granting a social network or application store permission to share your e-mail address and any other personally identifiable information with GI. We are committed to respect your privacy and the confidentiality of your personal information. We will process your personal information in accordance with ourPrivacy Policy. Please read it carefully before you commence to use our Services.
Section 8. Disclaimers and limitation of liability
TO THE MAXIMUM EXTENT PERMITTED BY LAW: THE SERVICES ARE PROVIDED “AS IS” AND USED AT YOUR SOLE RISK WITH NO WARRANTIES WHATSOEVER. GI WILL PROVIDE THE SERVICES WITH REASONABLE CARE AND SKILL, BUT DOES NOT MAKE ANY OTHER PROMISES OR WARRANTIES ABOUT THE SERVICES AND IN PARTICULAR DOES NOT WARRANT, CLAIM OR REPRESENT AND EXPRESSLY DISCLAIMS ALL SUCH WARRANTIES OF ANY KIND, WHETHER EXPRESS, IMPLIED OR STATUTORY, WITH RESPECT TO THE SERVICES, INCLUDING, WITHOUT LIMITATION, WARRANTIES OR CONDITIONS OF QUALITY, PERFORMANCE, NON-INFRINGEMENT, MERCHANTABILITY, OR FITNESS FOR A PARTICULAR PURPOSE. GI FURTHER DOES NOT REPRESENT OR WARRANT THAT THE SERVICES WILL ALWAYS BE AVAILABLE, ACCESSIBLE, UNINTERRUPTED, TIMELY, SECURE, ACCURATE, COMPLETE AND ERROR-FREE OR WILL OPERATE WITHOUT PACKET LOSS.
GI makes no warranties or representations about the accuracy or completeness of the content of the Services and of the content of any sites linked to the Services; GI assumes no liability or responsibility for any (i) errors, mistakes, or inaccuracies of content, (ii) any unauthorized access to or use of our servers and/or any and all information stored therein, (iii) any interruption or cessation of transmission to or from the Services, (iv) any bugs, viruses, trojan horses or any other similar software which may be transmitted to or through the Services by any third party, and/or (v) any errors or omissions in any content or for any loss or damage of any kind incurred as a result of the use of any content posted, emailed, transmitted or otherwise made available via the Service.
In no event will GI, its subsidiaries, affiliates, directors, officers, agents, contractors, partners and employees, be liable to you or any third party for any special, direct, indirect, incidental, punitive or consequential damages whatsoever, including any lost profits or lost data arising from your use of the Services or materials, accessed through or downloaded from the Services, whether based on warranty, contract, tort or any other legal theory and whether or not GI has been advised of the possibility of these damages. The foregoing limitation of liability shall apply to the fullest extent permitted by law in the applicable jurisdiction. You specifically acknowledge that GI shall not be liable for UGC or the defamatory, offensive or illegal conduct of any third party and that the risk of harm or damage from the foregoing rests entirely on you.
Nothing in these Terms excludes liability for damages sustained due to intentional fault or gross negligence. These Terms do not exclude or limit liability for impairment of health, deprivation of life or non-pecuniary damage caused to the User.
You agree to indemnify and hold GI and each of its subsidiaries, affiliates, directors, officers, agents, contractors, partners and employees, harmless from and against any loss, liability, claim, demand, damages, costs and expenses, including reasonable attorney's fees, arising from or in connection with (i) your use of and access to the Services with violations of any of these Terms; (ii) your infringement of any third party right, including without limitation any copyright, property or privacy right; (iii) any UGC you communicate through the Service.
If we are unable to provide the Services as a result of force majeure, we will not be in breach of any of its obligations towards you under these Terms.
Section 9. Governing law
Lithuanian law governs these Terms and all relations of GI and Users arising hereof, excluding the United Nations Convention on Contracts for the International Sale of Goods, and without regard to principles of conflict of laws. If, at the time when the agreement between GI and User is concluded, the latter’s usual domicile is located in another country, within the European Union, the validity of mandatory rules of the country in question shall be in force.
Section 10. General
These Terms constitute the entire agreement between you and GI with respect to your use of the Service.
You may not assign these Terms or any rights or obligations contained herein. GI may, without prior notice, assign these Terms or any rights or obligations contained herein to any third party.
If any provision of these Terms is held to be invalid or unenforceable, validity and enforceability of the remaining provisions shall not be affected.
GI’s failure to exercise, or delay in exercising, a legal right or remedy provided by these Terms, or by applicable law, shall not constitute a waiver of GI’s right or remedy.
YOU EXPRESSLY ACKNOWLEDGE AND AGREE THAT YOU HAVE READ THESE TERMS AND UNDERSTAND ALL RIGHTS, OBLIGATIONS, TERMS AND CONDITIONS SET FORTH HEREIN. BY CLICKING ON THE ACCEPT BUTTON AND/OR CONTINUING TO USE THE SERVICE YOU EXPRESSLY CONSENT TO BE BOUND BY THESE TERMS AND CONDITIONS AND GRANT GI THE RIGHTS SET FORTH HEREIN.";
                    // Lithuanian terms text. Locales outside LT and RU, including those that do
                    // have asset translations, still receive the English default.
                    case EGameLocale.LT:
                        // This returns the full Lithuanian terms as a single string. No bracket
                        // tokens are expanded, because GetSpecialText never calls
                        // ReplaceSpecialCharacters.
                        return
@"UAB „Granite Isle“ priklauso „Granite Isle“ įmonių grupei, jos registracijos adresas: Pavyzdžio g. 1, LT-00001 Vilnius, Lietuvos Respublika (toliau – „GI“ arba „mes“). „GI“ kuria ir platina programinę įrangą bei už šiose sąlygose nustatytą atlygį suteikia Jums (toliau – Jūs arba Naudotojas) galimybę naudotis privačiu skaitmeniniu turiniu: žaidimais ir kitu interaktyviu ir (arba) pramoginiu turiniu, prieinamu per įvairias platformas, įskaitant programų parduotuves, socialinius tinklus, atskiras interneto svetaines, atsisiunčiamą klientų programinę įrangą ir jos atnaujintas versijas bei bet kokius virtualius dalykus, kuriuos įsigyjate iš mūsų programinės įrangaos (toliau – Žaidimai).
1 skirsnis. Sutikimas su sąlygomis
Sutikus su šiomis sąlygomis (toliau – Sąlygos), tarp Jūsų ir „GI“ sudaroma įpareigojanti sutartis, reglamentuojanti Žaidimų ir kitų paslaugų, tokių kaip forumai ir aptarnavimo sistemos (toliau – Paslaugos), naudojimą.
Parsisiųsdami programą, tapdami mūsų Žaidimų klientu, prisijungdami prie vieno iš mūsų Žaidimų interneto svetainėje ar socialiniame tinkle, prisiregistruodami mūsų sistemose, Jūs sutinkate su šiomis Sąlygomis ir mūsų Privatumo politika, kuri įtraukiama į šias Sąlygas pateikiant nuorodą. Jūsų santykiams su „GI“ galioja tik šios Sąlygos ir mūsų Privatumo politika.
Įpareigojančią sutartį taip pat galime sudaryta ir su kitu nei Naudotojas asmeniu, tačiau pastarojo naudai (sutartis trečiojo asmens naudai). Pavyzdžiui, jei mokėtojas nori nupirkti virtualų objektą Naudotojui. Tokiomis aplinkybėmis tik Naudotojas iš mūsų gali pareikalauti naudos pagal sutartį.
Programų parduotuvės ir platformos gali pateikti savo teisinius dokumentus, kurie taikomi Jūsų santykiams su šiomis parduotuvėmis ir platformomis.
Jūs patvirtinate, kad esate 18 metų arba vyresnio amžiaus. Jei neatitinkate amžiaus reikalavimų, Žaidimus galite žaisti, tik jei vadovaujantis šiomis Sąlygomis Jums buvo duotas tinkamas vieno iš tėvų, jų abiejų arba teisėto globėjo sutikimas. Be to, galime bet kada pareikalauti tinkamų šio sutikimo įrodymų.
PRIEŠ PRADĖDAMI NAUDOTIS MŪSŲ ŽAIDIMAIS, ĮDĖMIAI PERSKAITYKITE PRIVATUMO POLITIKĄ IR ŠIAS SĄLYGAS. PAVYZDŽIUI, 4 SKIRSNYJE PATEIKIAMA SVARBI INFORMACIJA APIE JŪSŲ TEISĘ PASITRAUKTI.
„GI“ pasilieka teisę bet kada keisti šias Sąlygas arba Privatumo politiką – įtraukti naujų arba papildomų sąlygų, taikomų Jūsų dalyvavimui Žaidime. Turite reguliariai tikrinti interneto svetainėje, ar nėra naujų versijų. Galite pareikšti prieštaravimą dėl pakeitimų per dvi savaites nuo atitinkamų pakeitimų paskelbimo datos susisiekę su aptarnavimo grupe (žr. 3 skirsnį, kuriame pateikiama išsamesnė informacija, kaip su mumis susisiekti). Jei nepareikšite prieštaravimo per dvi savaites, bus laikoma, kad sutinkate su pakeitimais. Jei prieštarausite, galime nutraukti su Jumis sudarytą sutartį 6 skirsnyje numatyta tvarka.
2 skirsnis. Nuosavybės teisė ir licencija
„GI“ suteikia neišimtinę, neperleidžiamą, nesublicencijuojamą, atšaukiamą ribotą licenciją prisijungti prie Žaidimų ir atsisiųsti bei įsidiegti kliento mobiliąsias ir darbalaukio programas naudoti nekomerciniais pramoginiais tikslais su sąlyga, kad bus laikomasi šių Sąlygų. Jūsų licencija nesuteikia nuosavybės teisės į Žaidimus. Jums suteikiama licencija jais naudotis, jie nėra parduodami. Licencija naudotis kiekvienu Žaidimu, prie kurio Jūs prisijungiate, suteikiama, tik jei Jūs sutinkate su šiomis Sąlygomis ir laikotės 5 skirsnio „Priimtino naudojimo politika“ (ANP) nuostatų. Negalima jokia forma arba priemonėmis atgaminti jokios Paslaugų dalies, išskyrus atvejus, kai tai aiškiai leidžiama pagal šias Sąlygas. Jūs įsipareigojate jokiais būdais nekeisti, nenuomoti, neskolinti, neparduoti, viešai neatlikti ir nerodyti, neperduoti ir kitaip nekomunikuoti, neadaptuoti ir neskelbti Žaidimų. Bet koks mėginimas tai daryti yra „GI“ ir jos licencijos davėjų intelektinės nuosavybės bei kitų teisių pažeidimas. Be išankstinio raštiško sutikimo atskirai nuo mūsų Žaidimų negalite naudoti jokių prekių ženklų, viso Žaidimo turinio, kuris, be kita ko, apima iliustracijas, muziką, firminį dizainą bei kitų Naudotojų sukurtą turinį. Ši suteikta licencija automatiškai atšaukiama, kai pažeidžiate nurodytas sąlygas.
Neturite teisės kopijuoti (išskyrus atvejus, kai tai aiškiai leidžiama pagal šias Sąlygas), dekompiliuoti, vykdyti atgrąžos inžineriją, iš naujo surinkti, mėginti atgaminti pirminį Žaidimų tekstą, modifikuoti arba kurti išvestinius darbus Žaidimų, jų naujinių arba dalių pagrindu (išskyrus atvejus, kai minėtus apribojimus draudžia galiojantys įstatymai).
Išskyrus šiose Sąlygose numatytus teisėtus Žaidimų naudojimo būdus, griežtai draudžiama kitaip naudoti Žaidimus arba jų dalis, nes tai pažeidžia mūsų intelektinės nuosavybės teises ir gali užtraukti civilinę bei baudžiamąją atsakomybę, įskaitant galimą įpareigojimą atlyginti nuostolius. Savininkai pasilieka teises į prekių ženklus, Žaidimus ir visą su jais susijusį turinį, kurį saugo Lietuvos bei tarptautinės autoriaus, dizaino, patentų ir prekių ženklų teisės aktai, tarptautinės konvencijos ir kiti įstatymai, saugantys intelektinės nuosavybės ir susijusias nuosavybės teises. Draudžiama kopijuoti arba atsisiųsti kokį nors mūsų Paslaugų turinį, išskyrus atvejus, kai tai aiškiai leidžiame. Neturite teisės pašalinti, uždengti ar pakeisti kokius nors prie Paslaugų pateikiamus įspėjimus apie autoriaus teises, patentus, prekių ženklus ar kitas nuosavybės teises.
Sutinkame leisti pateikti Naudotojo sukurtą turinį (UGC) – nuotraukas, muziką, iliustracijas ir tekstus. Pateikdami mums savo UGC, aiškiai suteikiate „GI“ neišimtinę, nuolatinę, nemokamą, pasaulinę, visišką ir neatšaukiamą teisę cituoti, naudoti, atgaminti, modifikuoti, perduoti arba kitais būdais komunikuoti, kurti išvestinius kūrinius, spausdinti, sublicencijuoti, viešai rodyti ir atlikti UGC arba bet kokią jo dalį bet kokiu būdu bet kokiomis priemonėmis, įskaitant ir tas, kurios nežinomos ir bus vėliau sugalvotos, be įspėjimo, užmokesčio ir nenurodant Jūsų arba trečiosios šalies. Suteikiate mums visas licencijas, sutikimus ir leidimus, kurių reikia, kad „GI“ galėtų naudoti UGC šiais tikslais.
3 skirsnis. Žaidimai ir dalyvavimas
Informaciją apie Žaidimus, jų ypatybes, taisykles, funkcijas ir sistemos reikalavimus galite rasti mūsų interneto svetainėje, programų parduotuvėse ir kitose platformose. Mes nuolat tobuliname savo Paslaugas, atsižvelgiant į Naudotojų interesus, todėl galime bet kada pakeisti, pridėti arba pašalinti ir modifikuoti savo Žaidimus bei jų savybes. Galima naudotis tokiomis mūsų Žaidimų versijomis, kokios dabar galioja, ir „GI“ neprivalo prižiūrėti arba atnaujinti senų Žaidimų versijų.
SVARBUS ĮSPĖJIMAS. SUTIKDAMI SU ŠIOMIS SĄLYGOMIS JŪS AIŠKIAI SUTINKATE SUMOKĖTI IR PRIPAŽĮSTATE, KAD ATSAKOTE UŽ VISUS INTERNETO RYŠIO MOKESČIUS, KURIUOS PRIVALOTE MOKĖTI JUNGDAMIESI PRIE MŪSŲ PASLAUGŲ. APSIPERKANT PRISIJUNGUS PRIE ŽAIDIMO, GALI BŪTI TAIKOMI TREČIŲJŲ ŠALIŲ SANDORIŲ MOKESČIAI: PRAŠOM PERSKAITYTI ATITINKAMU METU GALIOJANČIAS PASIRINKTO (-Ų) MOKĖJIMO PASLAUGŲ TEIKĖJO (-Ų) TAISYKLES.
Galite bet kuriuo metu susisiekti su mūsų aptarnavimo grupe per interneto svetainę, naudodamiesi šia nuoroda, ar atsiųsti mums elektroninį laišką: support@granite-isle.example. Šiuo metu telefonu neaptarnaujame.
Siekiame pagerinti Jūsų naudojimosi patirtį, tad galime pridėti naujų arba pašalinti egzistuojančias Žaidimų ypatybes ir turinį, tačiau darysime tai tik atsižvelgdami į Naudotojų interesus. Dėl tokių priežasčių kaip sistemos saugumas, stabilumas, kelių žaidėjų sąveika ir kt. mums gali tekti atnaujinti Žaidimus, kurti naujas versijas arba kitaip juos pagerinti, todėl sistemos reikalavimai dėl dalyvavimo Žaidimuose ilgainiui gali keistis. Jūs sutinkate su tokiu automatiniu atnaujinimu.
Jūs suprantate, kad įvairios „GI“ įdiegtos technologijos gali būti suderinamos ne su visomis platformomis ir kad mūsų Žaidimų savybės gali skirtis, priklausomai nuo Jūsų kompiuterio ir kitos įrangos.
Atliekant priežiūros darbus, prieiga prie Žaidimų gali būti apribota, tačiau jie bus vykdomi atsižvelgiant į Naudotojo interesus. Prastovas taip pat gali sąlygoti techninės problemos, kurių mes negalime kontroliuoti.
Mūsų Žaidimus galima žaisti nemokamai, tačiau galite pirkti įvairius virtualius objektus, kad pagreitintumėte Žaidimą ir Žaidimo procesą (toliau – Virtualūs objektai). Mokėjimo būdai yra įvairūs, priklausomai nuo to, kokiose programų parduotuvėse arba platformose apsiperkate. Nepažeidžiant 4 skirsnio nuostatų, Virtualių objektų negalima iškeisti į tikrus pinigus arba grąžinti. Jūs suprantate, kad nesate Virtualių objektų savininkas, tik gaunate ribotą licenciją jais naudotis pagal atitinkamo Žaidimo taisykles. Todėl teisė naudotis bet kuriuo Virtualiu objektu yra įgyvendinama vadovaujantis šiomis Sąlygomis. Naudotojas neįgyja teisės naudotis Virtualiais objektais tam tikrą minimalų laikotarpį, išskyrus atvejus, kai toks minimalus laikotarpis nurodytas Virtualaus objekto aprašyme.
Jūs sutinkate, kad „GI“ pasilieka teisę tvarkyti, reguliuoti, kontroliuoti, modifikuoti ir (arba) pašalinti žaidimo elementus (kurie, be kita ko, gali gerokai padidinti Virtualių objektų vertę, efektyvumą ar funkcionalumą arba sumažinti jų vertę, efektyvumą ar funkcionalumą, padaryti juos labiau ar mažiau paplitusius arba iš viso juos pašalinti) – žaidimų ir daugiažaidėjų balansavimo tikslais. Visi Virtualūs objektai išlieka mūsų nuosavybė.
Žaidimuose gali būti reklamuojami trečiųjų šalių produktai arba paslaugos. „GI“ neprisiima atsakomybės už tokios reklamos, kuri nėra mūsų Žaidimų dalis, turinį. Jei norite atsisakyti ir negauti ir (arba) nebematyti reklamų, galite apie tai pranešti „GI“ elektroniniu paštu: support@granite-isle.example.
4 skirsnis. Teisė pasitraukti
Jei esate vienoje iš Europos Sąjungos valstybių narių, turite teisę atsisakyti savo pirkinio per 14 dienų, nenurodydami priežasties. Atsisakymo laikotarpis baigiasi po 14 dienų nuo atitinkamo pirkinio įsigijimo.
Norėdami pasinaudoti atsisakymo teise, turite mums pranešti (UAB „Granite Isle“, Pavyzdžio g. 1, LT-00001 Vilnius, Lietuvos Respublika, support@granite-isle.example) apie savo sprendimą pasitraukti iš šios Naudotojo sutarties aiškiai apie tai pareikšdami (pvz., paštu atsiųstu laišku, faksu arba elektroniniu paštu). Galite naudotis toliau nurodyta pavyzdine pasitraukimo forma, tačiau tai neprivaloma. Pavyzdinė pasitraukimo forma:
- UAB „Granite Isle“, Pavyzdžio g. 1, LT-00001 Vilnius, Lietuvos Respublika
- Pranešu, kad pasitraukiu iš sutarties, sudarytos dėl toliau nurodyto objekto: [ĮRAŠYKITE UŽSAKYMO NUMERĮ, OBJEKTĄ]
- Užsakyta [ĮRAŠYKITE DATĄ], gauta [ĮRAŠYKITE DATĄ]
- Vartotojo vardas ir pavardė
- Vartotojo elektroninio pašto adresas
- Data
Kad nepažeistumėte atsisakymo termino, susisiekite su mumis prieš pasibaigiant pasitraukimo laikotarpiui.
Jei veiksmingai pasinaudosite įstatymuose numatyta teise pasitraukti, grąžinsime Jums pinigus nepagrįstai nedelsdami ir ne vėliau kaip per 14 dienų nuo datos, kai buvome informuoti apie Jūsų sprendimą pasitraukti. „GI“ sumokės tokiu pačiu būdu, kokiu gavo užmokestį pagal atitinkamą sandorį. Jei tai dėl kokių nors priežasčių neįmanoma, pinigai bus grąžinti banko pavedimu į naudos gavėjo nurodytą sąskaitą.
NETURITE TEISĖS ATSISAKYTI SANDORIO ARBA GAUTI GRĄŽINAMUS PINIGUS, JEI SKAITMENINIO TURINIO PRISTATYMAS JAU PRADĖTAS – NUO ŠIO MOMENTO SANDORIS LAIKOMAS UŽBAIGTU. JŪS SUTINKATE, KAD SKAITMENINIO TURINIO PRISTATYMAS PRASIDEDA NUO MOMENTO, KAI SKAITMENINIS TURINYS (pvz., VIRTUALUS OBJEKTAS) PRIDEDAMAS Į JŪSŲ PASKYRĄ AR SĄRAŠĄ ARBA JUMS KITAIP SUTEIKIAMA GALIMYBĖ ATSISIŲSTI ŠĮ SKAITMENINĮ TURINĮ AR JUO NAUDOTIS.
5 skirsnis. Priimtino naudojimo politika
UGC (Naudotojo sukurto turinio) politika.Jūs neturi teisės teikti UGS, kuris yra (i) įžeidžiantis, neteisėtas, nepadorus, šmeižikiškas, grasinantis, užgaulus, netinkamas, pornografinis, priekabiaujamo pobūdžio, kupinas neapykantos arba dėl kitų priežasčių neteisėtas ar pažeidžia kokį nors įstatymą; (ii) apgaulingas arba iškraipantis informaciją; (iii) apsaugotas galiojančių autoriaus teisių, sudaro komercinę paslaptį ar kitaip pažeidžia privatumo teises, nuosavybės teises arba kitas bet kurio asmens teises; (iv) verslo, lėšų, produktų ar paslaugų reklama arba siūlymas; (v) kuriuo apsimetama kitu asmeniu arba pažeidžiamas trečiosios šalies privatumas. Pasiliekame teisę (tačiau neprivalome) nuspręsti, ar Jūsų UGC atitinka šias Sąlygas, ir galime savo nuožiūra pašalinti UGC, sustabdyti ir (arba) nutraukti atitinkamo Naudotojo veiksmus.
„GI“ neprivalo ir negali iš anksto apriboti UGC bei negarantuoja naudojantis Paslaugomis pateikto UGC tikslumo, kokybės arba vientisumo. Naudodamiesi Paslaugomis, Jūs pripažįstate ir sutinkate, kad galite susidurti su įžeidžiančia arba nepriimtina medžiaga.
Komunikacijos kanalų politika. Teikiant Paslaugas gali būti siūlomi tokie komunikacijos kanalai kaip forumai, bendruomenės arba pokalbių zonos, skirtos Naudotojams bendrauti vieniems su kitais. „GI“ neprivalo stebėti šių komunikacijos kanalų, tačiau tai gali daryti ir pasilieka teisę peržiūrėti komunikacijos kanaluose esančią medžiagą bei savo nuožiūra dėl bet kokios priežasties bet kada pašalinti bet kokią medžiagą, apie tai įspėjusi arba neįspėjusi. Be to, „GI“ gali bet kada be įspėjimo dėl bet kokios priežasties panaikinti arba sustabdyti Jūsų prieigą prie bet kokių kanalų, įskaitant, be kita ko, dėl kitų Naudotojų skundų, kad vartojate nešvankius žodžius arba naudojate medžiagą, kurioje yra grasinimų arba įžeidimų. Jūs pripažįstate, kad „GI“ nepavirtina ir nekontroliuoja nei pasikalbėjimų, nei skelbimų, nei medžiagos, kurią Naudotojai skelbia kanaluose, ir šie pranešimai neturi būti laikomi „GI“ peržiūrėtais arba patvirtintais. „GI“ jokiomis aplinkybėmis neatsako už jokią veiklą komunikacijos kanaluose, kuri yra vieša, taigi naudodamiesi komunikacijos kanalais Jūs negalite turėti privatumo lūkesčių. „GI“ neatsako už informaciją, kuria Jūs nusprendžiate pasidalyti komunikacijos kanalais.
Žaidimų politika. Jūs sutinkate, kad naudotis Paslaugomis reikia teisėtai, bei įsipareigojate laikytis naudojimo taisyklių. Pavyzdžiui, atitikdami tai, kas nurodyta anksčiau, ir neapsiribodami tuo, kas nurodyta toliau, Jūs sutinkate nesinaudoti Paslaugomis, siekdami:
paskelbti, parsisiųsti, perduoti arba kitaip paviešinti informaciją, kuri yra nešvanki, nepadori, vulgari, pornografinio, seksualinio pobūdžio arba nepriimtina dėl kitų priežasčių;
šmeižti, išjuokti, tyčiotis, persekioti, grasinti, priekabiauti, įbauginti arba prievartauti dėl neapykantos, rasės, etninės kilmės arba kitų sąmoningo žmogaus požiūriu įžeidžiančių arba nepriimtinų tikslų;
atsisiųsti arba perduoti (arba mėginti atsisiųsti arba perduoti) rinkmenas, kuriose yra virusų, Trojan horses, laiko bombų, automatinių pranešimų, sugadintų rinkmenų, duomenų arba panašios programinės įrangos ar programų, kurios gali padaryti žalos Paslaugų veikimui arba kitų Naudotojų kompiuteriams;
pažeisti bet kurios kitos šalies sutartines, asmenines, intelektinės nuosavybės arba kitas teises, taip pat naudoti, parsisiųsti, platinti arba kitaip padaryti prieinamą bet kokią informaciją, pateiktą kartu su Paslaugomis, bet kokiu būdu, jei tai pažeidžia bet kurios kitos šalies autoriaus, prekių ženklų, patentų, komercinės paslapties apsaugos arba kitas teises (įskaitant teises į privatumą arba viešumą);
mėginti gauti kitų asmenų slaptažodžius arba kitą privačią informaciją;
netinkamai naudotis priežiūros kanalais arba skundų mygtukais, teikiant „GI“ melagingus pranešimus;
kurti, platinti auto-, makroprogramas ar kitas apgaulės priemones arba viešai apie jas informuoti kitus naudotojus;
naudoti, platinti Žaidimų klaidas, suteikiančias neplanuotą pranašumą, arba apie jas pranešti kitiems naudotojams;
mėginti sukliudyti perduoti, iššifruoti bet kokius pranešimus, kuriuos siunčia ar gauna „GI“ arba „Granite Isle Group“, įsilaužti į jų serverius ar bet kaip kitaip juos pažeisti;
naudotis Paslaugomis ar jų dalimi paslaugų žaidime, pvz., greitas perėjimas per lygius arba objektų surinkimas, mainais už atlygį;
naudotis Paslaugomis, kad perduotumėte neteisėtus pranešimus, įskaitant pašto šiukšles, grandininius laiškus, šlamštą arba medžiagą, propaguojančią kenkimo, šnipinėjimo programas ir objektus, kuriuos galima atsisiųsti;
sukčiauti arba vykdyti kitą neteisėtą veiklą, dėl kurios gali būti netinkamai sumokėta už Paslaugas, pvz., pranašumų arba Virtualių objektų gavimas be realaus apmokėjimo;
perduoti, pateikti arba kitaip propaguoti ar remti Žaidimo kodus, įsilaužimą, laužykles, kenkimo programas, virusus, kitus kompiuterių kodus, rinkmenas arba programas, kurios gali būti arba yra skirtos modifikuoti, sugadinti, suardyti, sunaikinti, pakeisti ar apriboti Žaidimų funkcionalumą arba jo dalį, kontroliuoti kompiuterio programinę, techninę ar telekomunikacijų įrangą arba sukliudyti Naudotojui nepertraukiamai naudotis ir mėgautis mūsų Žaidimais;
sukčiauti arba vykdyti kitą neteisėtą veiklą, dėl kurios gali būti pakeisti mūsų Paslaugų arba jų dalies parametrai, įskaitant panaudotų pranašumų atgavimą ir (arba) papildomų pranašumų gavimą, taip pat ir pranašumų, kuriuos galima gauti nemokamai;
sukurti Naudotojo paskyrą automatinėmis priemonėmis ar pateikiant netikrą pareiškimą, daugiau nei vieną paskyrą vienam prietaisui arba bet kokiu tikslu, įskaitant sustabdymo arba užblokavimo apėjimą, naudotis kito Naudotojo paskyra (-omis);
keisti laiką (pvz., laiko zonas prietaise, atlikti kitus prietaiso laiko pakeitimus 2 arba daugiau dienų), jei dėl to galima gauti papildomų Žaidimo pranašumų arba pratęsti jų naudojimo terminą;
pažeisti bet kokius galiojančius įstatymus arba taisykles, propaguoti ar skatinti bet kokią neteisėtą veiklą, įskaitant, be kita ko, įsilaužimą, nulaužimą arba padirbtos programinės įrangos, Žaidimų kodų, laužyklių platinimą.
Raginame Jus apie pastebėtus netinkamus veiksmus arba netinkamą Paslaugų naudojimą pranešti mums elektroniniu paštu: support@granite-isle.example.
Pavadinimų politika. Pravardės, klanų pavadinimai ir kiti Žaidime naudojami Naudotojų sukurti objektų pavadinimai negali:
būti nešvankūs, vulgarūs, seksualinio pobūdžio, įžeidžiantys, užgaulūs, žalingi, susiję su lytiniu aktu, turėti netinkamų nuorodų į žmogaus anatomiją ar organizmo funkcijas;
propaguoti narkotikų, būti šventvagiški, niekinantys ar įžeidžiantys dėl kilmės, rasės arba seksualinės orientacijos; reikšti priešiškumą kokiai nors realaus pasaulio tautybei, rasei arba religijai, kokiu nors būdu nurodyti kokį nors paties Naudotojo arba kitų Naudotojų seksualinės orientacijos aspektą;
pažeisti galiojantį įstatymą;
pažeisti „GI“ ir (arba) trečiosios šalies intelektinės nuosavybės teises;
skatinti vykdyti ekstremistinę ar teroristinę veiklą arba pateisinti tokią veiklą, atkreipti dėmesį į ekstremistų ir teroristų organizacijų, grupių ir asmenų poreikius;
atspindėti informacijos, diskredituojančios arba įžeidžiančios valstybės pareigūnus ir (arba) bet kokį valstybės simbolį;
vaizduoti komercinės programinės įrangos serijos numerių, prisijungimo vardų, slaptažodžių ar kitų priemonių, skirtų gauti neteisėtą prieigą prie mokamų interneto išteklių;
perteikti pareiškimų arba informacijos, kuria atskleidžiami duomenys, galintys sudaryti valstybės ar oficialią paslaptį arba konfidencialią informaciją;
perteikti grasinimų, keiksmažodžių ir šmeižikiškų posakių ir pasiūlymų, neatitinkančių visuotinai pripažįstamų moralės normų, ir neteisėtai naudoti trečiųjų šalių asmeninės informacijos (įskaitant, be kita ko, bet kokius minimus adresus ir telefonų numerius arba kitą asmeninę kontaktinę informaciją be atitinkamo trečiosios šalies sutikimo);
būti sudaryti tik iš skaičių, geografinių objektų, politinių partijų, kitų gerai žinomų pavadinimų ir vardų;
atspindėti, garbinti arba pamėgdžioti realaus pasaulio grupės arba organizacijos, istorinių įvykių, sporto komandų, teroristų grupių, nusikalstamų elementų, diskriminuojančių organizacijų, kitų bendruomenių, turinčių neigiamą reikšmės atspalvį ar ryšių su nusikaltimais žmogiškumui, faktais apie diskriminaciją arba izoliaciją dėl tautybės, lyties ar religinių principų, taip pat jų vadovų bei nominalių vadovų (tai apima realaus pasaulio karinių, politinių arba religinių grupių pavadinimų ir figūrų vardų naudojimą);
naudoti kito žaidėjo pavadinimo arba melagingai atspindėti jo tapatybę.
„GI“ pasilieka teisę savo nuožiūra keisti, atsisakyti registruoti slapyvardžius, klanų pavadinimus, apibūdinimus arba kitus Žaidime naudojamus pavadinimus be paaiškinimo, sustabdyti Paslaugas ir (arba) nutraukti šią Sutartį, jei pažeidžiamos nurodytos taisyklės, arba tai padaryti dėl kitų priežasčių. Politika gali likti neaptarti visi netinkami arba neleistini pavadinimai. „GI“ pasilieka teisę atmesti bet kurį pavadinimą, jei jis, jos išimtine nuomone, yra nepadorus, nešvankus, įžeidžiantis arba kitaip pažeidžia mūsų pavadinimų suteikimo politiką arba Sąlygas. „GI“ pasilieka teisę analizuoti pavadinimus kiekvienu konkrečiu atveju ir imtis savo nuožiūra tinkamų veiksmų. Pamatę mūsų pavadinimų suteikimo politiką pažeidžiantį pavadinimą, praneškite apie jį el. paštu: support@granite-isle.example.
6 skirsnis. Nutraukimas ir atšaukimas
Sutartis tarp „GI“ ir Naudotojo yra neterminuota. Bet kuri šalis gali nutraukti sutartį bet kuriuo metu, informavusi apie tai kitą šalį prieš 14 dienų raštu arba elektroniniu paštu. Be to, galite nedelsdami nutraukti sutartį, ištrindami Žaidimą iš savo prietaiso arba iš savo socialinio tinklo programų. Jūsų Žaidimo pasiekimai ir kiti su Žaidimu susiję duomenys bus ištrinti.
Bet kuri šalis gali nutraukti sutartį dėl pateisinamos priežasties be įspėjimo. Tarp pagrindų, kuriais remiantis galima nutraukti sutartį dėl pateisinamos priežasties, yra esminis šių Sąlygų pažeidimas. Jei Naudotojas pažeidžia arba „GI“ turi rimtą pagrindą manyti, kad jis pažeidžia šių Sąlygų nuostatas, „GI“ turi teisę be įspėjimo: (i) nutraukti sutartį ir ištrinti jo paskyrą, o Naudotojas atsako už visas sumas, kurias jis privalo sumokėti dėl savo prieigos iki nutraukimo datos (imtinai); ir (arba) (ii) neleisti Naudotojui toliau naudotis Paslaugomis (arba jų dalimi).
„GI“ pasilieka teisę bet kada pakeisti, sustabdyti arba nutraukti Paslaugų (arba jų dalies) teikimą, ir „GI“ neatsako Naudotojui arba trečiajai šaliai, jei nusprendžia pasinaudoti šia teise.
7 skirsnis. Techninių duomenų naudojimas
Jūs sutinkate, kad „GI“ gali rinkti ir naudoti techninius duomenis ir susijusią informaciją, įskaitant, be kita ko, techninę informaciją apie Jūsų prietaisą, sistemą, programinę įrangą bei išorinius įtaisus, kuri periodiškai renkama siekiant supaprastinti atnaujintų programinės įrangos versijų teikimą, produkto priežiūrą ir kitas Jūsų naudojamas su Žaidimais susijusias paslaugas (jei jų būtų). „GI“ gali naudotis šia informacija savo produktams gerinti arba teikti Jums paslaugas, kol šios informacijos forma neleidžia nustatyti Jūsų tapatybės.
Iš Naudotojo surinktai informacijai taikoma tuo metu galiojanti socialinio tinklo arba programų parduotuvės politika. Naudodamiesi Paslaugomis, galite socialiniam tinklui arba programų parduotuvei suteikti leidimą dalytis Jūsų elektroninio pašto adresu arba kita asmenį identifikuojančia informacija su „GI“. Esame pasiryžę gerbti Jūsų privatumą ir Jūsų asmeninės informacijos konfidencialumą. Jūsų asmeninę informaciją apdorosime vadovaudamiesi savo Privatumo politikosnuostatomis. Prieš pradėdami naudotis mūsų Paslaugomis, atidžiai ją perskaitykite.
8 skirsnis. Atsakomybės atsisakymas ir ribojimas
TIEK, KIEK TAI LEIDŽIA ĮSTATYMAI: PASLAUGOS TEIKIAMOS TOKIOS, KOKIOS YRA, IR JOMIS NAUDOJATĖS IŠSKIRTINAI SAVO RIZIKA BE JOKIŲ GARANTIJŲ. TEIKDAMA PASLAUGAS, „GI“ VADOVAUJASI TINKAMO RŪPESTINGUMO IR KOMPETENCIJOS PRINCIPAIS, TAČIAU NETEIKIA JOKIŲ PAŽADŲ ARBA GARANTIJŲ DĖL PASLAUGŲ, T. Y. NIEKO NEGARANTUOJA, NETEIGIA IR NEPATVIRTINA, BEI AIŠKIAI ATSISAKO BET KOKIŲ AIŠKIŲ, NUMANOMŲ ARBA ĮSTATYMUOSE NUMATYTŲ GARANTIJŲ SAVO PASLAUGŲ ATŽVILGIU, ĮSKAITANT, BE KITA KO, GARANTIJAS ARBA SĄLYGAS, SUSIJUSIAS SU KOKYBE, EFEKTYVUMU, NEPAŽEIDŽIAMUMU, PERKAMUMU ARBA TIKIMU KONKREČIAM TIKSLUI. BE TO, „GI“ NETEIGIA IR NEGARANTUOJA, KAD PASLAUGOS VISADA BUS PRIEINAMOS, NEPERTRAUKIAMOS, LAIKU SUTEIKIAMOS, SAUGIOS, TIKSLIOS, VISAPUSIŠKOS IR BE KLAIDŲ ARBA VEIKS BE PAKETŲ PRARADIMO.
„GI“ neteikia garantijų ir patvirtinimų dėl Paslaugų turinio arba su Paslaugomis susijusių interneto svetainių turinio tikslumo arba išsamumo; „GI“ neprisiima atsakomybės už (i) turinio klaidas ir netikslumus, (ii) neteisėtą prisijungimą prie serverių arba jų ir (arba) juose laikomos informacijos naudojimą, (iii) informacijos perdavimo naudojantis Paslaugomis sutrikimus arba sustabdymą, (iv) bet kokias klaidas, virusus, Trojan horses arba panašias programas, kurias trečioji šalis gali perduoti per Paslaugas, ir (arba) (v) turinio klaidas ir praleidimus ar naudojant bet kokį publikuojamą, atsiųstą elektroniniu paštu arba kitaip per teikiamas Paslaugas pateiktą turinį patirtus nuostolius arba žalą.
„GI“ bei jos pavaldžiosios įmonės, filialai, direktoriai, vadovai, įgaliotiniai, rangovai, partneriai ir darbuotojai jokiais atvejais neatsako Jums arba trečiajai šaliai už jokius naudojantis Paslaugomis arba naudojantis Paslaugomis prieinama ar atsisiųsta medžiaga patirtus specialiuosius, tiesioginius, netiesioginius, atsitiktinius, baudinius arba pasekminius nuostolius, įskaitant negautą pelną arba prarastus duomenis, pagal jokią garantiją, sutartį, deliktinę teisę arba kitą teisinę teoriją, nepriklausomai nuo to, ar „GI“ buvo informuota apie tokių nuostolių riziką. Minėtas atsakomybės apribojimas galioja pačia plačiausia atitinkamos jurisdikcijos įstatymų leidžiama apimtimi. Jūs konkrečiai pripažįstate, kad „GI“ neatsako už UGC arba kokios nors trečiosios šalies šmeižikišką, įžeidžiantį arba neteisėtą elgesį ir dėl to galima žalos rizika priskiriama išimtinai Jums.
Jokios šių Sąlygų nuostatos nepanaikina atsakomybės už nuostolius, patirtus dėl tyčinės klaidos arba didelio aplaidumo. Šios Sąlygos nepanaikina ir neapriboja atsakomybės už Naudotojo padarytą sveikatos sutrikdymą, gyvybės atėmimą arba sukeltą nepiniginę žalą.
Jūs sutinkate atlyginti „GI“ ir kiekvienos jos pavaldžiosios įmonės, filialo, direktoriaus, vadovo, įgaliotinio, rangovo, partnerio ir darbuotojo nuostolius ir išlaidas, patirtas dėl bet kokių nuostolių, atsakomybės, pretenzijų, reikalavimų, žalos, išlaidų, įskaitant pagrįstas advokatų išlaidas, patirtas dėl arba susijusias su (i) Sąlygų pažeidimais, padarytais Jums naudojantis Paslaugomis; (ii) Jūsų padarytu trečiosios šalies teisių pažeidimu, įskaitant, be kita ko, bet kokius autoriaus teisių, nuosavybės arba privatumo teisių pažeidimus; (iii) bet kokiu UGC, kurį Jūs pateikiate naudodamiesi Paslaugomis.
Jei negalime teikti Paslaugų dėl nenugalimos jėgos (force majeure) aplinkybių, nebūsime laikomi pažeidusiais savo įsipareigojimus Jums pagal šias Sąlygas.
9 skirsnis. Taikoma teisė
Šioms Sąlygoms ir visiems iš jų kylantiems „GI“ bei Naudotojų santykiams taikomi Lietuvos įstatymai, išskyrus Jungtinių Tautų konvenciją dėl tarptautinio prekių pirkimo–pardavimo sutarčių ir neatsižvelgiant į įstatymų kolizijos principus. Jei sutarties tarp „GI“ ir Naudotojo galiojimo metu pastarojo įprasta gyvenamoji vieta Europos Sąjungoje pasikeičia, sutarčiai taikomos imperatyvios atitinkamos šalies teisės normos.
10 skirsnis. Bendrosios nuostatos
Šios Sąlygos yra visapusiškas Jūsų ir „GI“ susitarimas dėl Paslaugų naudojimo.
Jūs neturite teisės perleisti šių Sąlygų arba jose numatytų teisių ar pareigų. „GI“ turi teisę be išankstinio įspėjimo perleisti šias Sąlygas arba jose numatytas teises ar pareigas bet kuriam trečiajam asmeniui.
Jei bet kuri šių Sąlygų nuostata laikoma negaliojančia arba neįgyvendinama, tai nedaro įtakos kitų nuostatų galiojimui ir įgyvendinamumui.
Jei „GI“ nesinaudoja arba delsia pasinaudoti šiose Sąlygose arba galiojančiuose įstatymuose numatytomis savo teisėmis ar gynybos priemonėmis, tai nereiškia, kad ji atsisako šių teisių ar gynybos priemonių.
JŪS AIŠKIAI PRIPAŽĮSTATE IR PATVIRTINATE, KAD PERSKAITĖTE ŠIAS SĄLYGAS BEI SUPRANTATE VISAS ČIA NUMATYTAS TEISES, PAREIGAS IR NUOSTATAS. PASPAUSDAMI MYGTUKĄ „SUTINKU“ IR (ARBA) TOLIAU NAUDODAMIESI PASLAUGOMIS, JŪS AIŠKIAI SUTINKATE LAIKYTIS ŠIŲ SĄLYGŲ BEI SUTEIKIATE „GI“ ČIA NUMATYTAS TEISES.";
                    // Russian terms text. This is the last locale-specific branch; every inner
                    // switch in this method resolves either to a returned literal or to the
                    // default.
                    case EGameLocale.RU:
                        // This returns the full Russian terms verbatim, with the same handling of
                        // line breaks and quotes as the other literals.
                        return
@"ЗАО «Гранит Айл» (“Granite Isle” UAB) , группа компаний «Гранит Айл» (Granite Isle), адрес места нахождения: Литовская Республика, LT-00001 Вильнюс, Пример, 1 (Example g. 1, LT-00001 Vilnius, the Republic of Lithuania) («ГИ» или «мы»), занимается разработкой и издательством программного обеспечения, и предоставляет вам («вы» или «Пользователь») цифровой контент: игры и другие интерактивные и/или развлекательные материалы, доступные на различных платформах, включая магазины приложений, социальные сети, отдельные веб-сайты, скачиваемое клиентское программное обеспечение, а также любые связанные с ними обновления и все виртуальные предметы, которые вы приобретаете в составе нашего программного обеспечения (совместно – наши «Игры»), в обмен на нижеуказанное надлежащее встречное предоставление.
Раздел 1. Принятие условий
Принятие настоящих Условий использования («Условия») создает обязывающее соглашение между вами и «ГИ» и регулирует использование Игр и других услуг, таких как форумы и системы поддержки (совместно – наши «Услуги»).
Загружая приложение, игровой клиент, получая доступ к одной из наших Игр через веб-сайт или социальную сеть или регистрируясь в наших системах, вы соглашаетесь с настоящими Условиями и нашей Политикой конфиденциальности, неотъемлемую часть настоящих Условий. Ваши отношения с «ГИ» будут регулироваться исключительно настоящими Условиями и нашей Политикой конфиденциальности.
Обязывающее соглашение может также быть заключено между нами и лицом, отличным от Пользователя, но в пользу последнего (соглашение в пользу третьего лица). Это происходит, если плательщик желает приобрести виртуальный предмет для Пользователя. В таком случае только Пользователь может потребовать от нас соответствующее встречное предоставление.
Магазины приложений и платформы могут предоставлять свои собственные юридические документы, которые применяются к вашим отношениям с этими магазинами и платформами.
Вы заверяете, что вам исполнилось 18 лет. Если ваш возраст не соответствует требуемому, вы можете играть в наши Игры, только если получено соответствующее согласие родителя (родителей) или законного представителя, в отношении которого, следовательно, действуют настоящие Условия. Кроме того, мы можем в любое время потребовать надлежащие доказательства такого согласия.
ПОЖАЛУЙСТА, ВНИМАТЕЛЬНО ОЗНАКОМЬТЕСЬ С ПОЛИТИКОЙ КОНФИДЕНЦИАЛЬНОСТИ И НАСТОЯЩИМИ УСЛОВИЯМИ ПЕРЕД ИСПОЛЬЗОВАНИЕМ НАШИХ ИГР. НАПРИМЕР, РАЗДЕЛ 4 УСЛОВИЙ СОДЕРЖИТ ВАЖНУЮ ИНФОРМАЦИЮ О ВАШЕМ ПРАВЕ ОДНОСТОРОННЕГО ОТКАЗА.
«ГИ» оставляет за собой право в любое время вносить изменения в настоящие Условия и Политику конфиденциальности, а также вводить новые или дополнительные условия, касающиеся вашего участия в наших Играх. Вам следует периодически проверять наличие новых версий на этой веб-странице. Вы можете выразить свое несогласие с изменениями в течение двух недель с даты опубликования таких изменений, связавшись с нашей командой поддержки (подробную информацию о способах связи с нами см. в Разделе 3). Если в течение 2-х недель возражений не поступило, то считается, что вы согласны с изменениями. Если вы не согласны, то соглашение с вами может быть расторгнуто в соответствии с Разделом 6.
Раздел 2. Право собственности и лицензия.
«ГИ» настоящим предоставляет вам неисключительную, непередаваемую, неуступаемую, отзывную ограниченную лицензию на доступ к нашим Играм, загрузку и установку клиентских мобильных и стационарных приложений для доступа к Играм исключительно для вашего некоммерческого использования в развлекательных целях при условии соблюдения настоящих Условий. Ваша лицензия не дает права собственности на Игры; они передаются вам по лицензии, а не продаются. Лицензия на каждую Игру, к которой вы получаете доступ, предоставляется только при условии, что вы ранее согласились с настоящими Условиями и соблюдаете Раздел 5 «Правила допустимого использования» («ПДИ»). Услуги, даже частично, не могут быть воспроизведены в любой форме или любыми средствами за исключением форм и средств, явно разрешенных настоящими Условиями. Вы соглашаетесь не перерабатывать, не арендовать, не сдавать в аренду, не передавать в заем, не продавать, не распространять и не сообщать для всеобщего сведения, не исполнять и не показывать публично, не адаптировать и не публиковать Игры каким-либо образом. Любая попытка осуществить перечисленное выше является нарушением прав интеллектуальной собственности и иных прав «ГИ» и его лицензиаров. Вы не можете использовать наши товарные знаки, любое содержание Игр отдельно от них, что включает, без ограничений, графические изображения, музыку, аудиовизуальные отображения или пользовательский контент других Пользователей, не получив предварительно на это наше письменное согласие. Вышеуказанное предоставление лицензии автоматически отзывается в момент нарушения любого из вышеперечисленных условий.
Вы не можете копировать (кроме случаев, явно разрешенных настоящими Условиями), декомпилировать, осуществлять обратное проектирование, дизассемблировать, пытаться получить исходный код Игр, вносить модификации или создавать производные произведение на основе наших Игр, обновлений или любой их части (за исключением случаев, когда вышеуказанное ограничение запрещено действующим законодательством).
За исключением разрешенного настоящими Условиями использования Игр, любое другое использование Игр или любой их части строго запрещено, нарушает наши права интеллектуальной собственности и может повлечь гражданское и уголовное производство в вашем отношении, включая возможные денежные компенсации ущерба. Права на товарные знаки, Игры и все ассоциированное содержание, принадлежат их соответствующим правообладателям и защищаются литовскими и международными законами об авторском праве, промышленной собственности и товарных знаках, международными соглашениями и прочими законами, защищающими права интеллектуальной собственности и связанные с ними имущественные права. Запрещено копировать или загружать контент наших Услуг, если не получено явно наше разрешение на такое действие. Запрещено удалять, скрывать или изменять предупреждения об авторском праве, промышленной собственности, товарном знаке или иных имущественных правах, если такие предупреждения содержатся в составе Услуг.
Вы получаете право на представление Пользовательского контента («ПК») – фотографий, музыки, графических изображений и текстов – и взамен, когда вы представляете нам ПК, то предоставляете «ГИ» неисключительное, бессрочное, безвозмездное, действующее во всем мире, полное и безотзывное право цитировать, использовать, воспроизводить, модифицировать, передавать и иным способом сообщать для всеобщего сведения, создавать производные произведения, тиражировать, переуступать, публично показывать и исполнять ПК или любую его часть любым образом, на любом носителе, который известен сейчас или будет изобретен впоследствии, без уведомления, оплаты или ссылки на вас или любое третье лицо. Вы предоставляете нам все лицензии, согласия и разрешения на использование ПК компанией «ГИ» в таких целях.
Раздел 3. Игры и участие
Вы найдете информацию о наших Играх, их характеристиках, игровом процессе, функциях и системных требованиях на нашем веб-сайте, в магазинах приложений и на других платформах. Мы постоянно улучшаем наши Услуги с учетом интересов Пользователей и, следовательно, мы можем заменить, добавить, исключить, изменить или модифицировать наши Игры и их характеристики в любое время. Разрешено использовать только действующие на текущий момент версии наших Игр, и «ГИ» не обязана продолжать оказывать поддержку или предоставлять обновления для устаревших версий Игры.
ВАЖНАЯ ИНФОРМАЦИЯ: ВЫ НАСТОЯЩИМ ЯВНО СОГЛАШАЕТЕСЬ И ПРИЗНАЕТЕ СВОЮ ОТВЕТСТВЕННОСТЬ ЗА ЛЮБЫЕ РАСХОДЫ НА ИНТЕРНЕТ-СОЕДИНЕНИЕ, КОТОРЫЕ БУДУТ ПОНЕСЕНЫ ВАМИ ПРИ ПОЛУЧЕНИИ ДОСТУПА К НАШИМ УСЛУГАМ. К ВАШИМ ПОКУПКАМ В ИГРЕ МОЖЕТ БЫТЬ ПРИМЕНЕНА КОМИССИЯ ТРЕТЬИХ ЛИЦ: СМ. ДЕЙСТВУЮЩИЕ НА МОМЕНТ ОБРАЩЕНИЯ ПРАВИЛА ВЫБРАННОЙ(-ЫХ) ВАМИ ПЛАТЕЖНОЙ СИСТЕМЫ.
Вы можете в любое время связаться с командой поддержки на нашем веб-сайте по этой ссылке и отправить нам электронное сообщение на: support@granite-isle.example. На настоящий момент мы не оказываем поддержку по телефону.
Мы прилагаем усилия по улучшению Игр и можем добавлять новые или удалять существующие элементы и контент в наших Играх, но такие действия будут учитывать интересы Пользователей. В целях, включающих, в том числе, безопасность системы, стабильность и обеспечение совместной игры большим количеством игроков, может возникнуть необходимость обновить, создать новые версии или иным образом улучшить Игры; и, соответственно, системные требования для участия в Играх могут время от времени меняться. Вы согласны с такими автоматическими обновлениями.
Вы понимаете, что внедрение компанией «ГИ» различных технологий может быть неодинаково для разных платформ и что эффективность функционирования наших Игр может изменяться в зависимости от вашего электронного вычислительного устройства и прочего оборудования.
Техническое обслуживание может влиять на доступность наших Игр и будет производиться с учетом интересов Пользователей. Перерывы в работе также могут быть вызваны техническими проблемами, возникшими по не зависящим от нас обстоятельствам.
Наши Игры бесплатны, но за денежные средства можно приобретать виртуальные предметы в Играх, чтобы ускорить игровой процесс и прогресс («Виртуальные предметы»). Средства оплаты могут быть различными: в зависимости от того, в каких магазинах приложений или на каких платформах вы совершаете приобретение. Безотносительно к условиям Раздела 4 ниже, Виртуальные предметы не могут быть обменены на денежные средства; кроме того, средства, уплаченные за Виртуальные предметы, не возвращаются. Вы соглашаетесь с тем, что Виртуальные предметы не принадлежат вам, вы приобретаете только ограниченную лицензию на пользование Виртуальными предметами в соответствии с игровым процессом конкретной Игры; следовательно, действие настоящих Условий распространяется на право использования любого Виртуального предмета. Не обеспечивается право использования Виртуального предмета в течение минимального количества времени, за исключением случаев, когда в описании Виртуального предмета содержится информация о конкретном минимальном периоде времени.
Вы соглашаетесь с тем, что «ГИ» оставляет за собой право распоряжаться, регулировать, контролировать, модифицировать и/или удалять игровые элементы (что может, в том числе, делать Виртуальные предметы значительно более ценными, эффективными или функциональными или менее ценными, эффективными или функциональными, более распространенными или менее распространенными или приводить к их полному исключению) в целях регулирования игрового процесса и интересов игроков. Все Виртуальные предметы остаются в нашей собственности.
Игры могут содержать рекламу продуктов и услуг третьих лиц. «ГИ» не несет ответственности за содержание такой рекламы, если она не является частью наших Игр. Если вы не желаете получать и/или просматривать рекламные объявления, направьте «ГИ» электронное сообщение на: support@granite-isle.example.
Раздел 4. Право на расторжение соглашения
Если вы находитесь в одном из государств-членов Европейского союза, вы имеете право на односторонний отказ от любого приобретения, совершенного у нас, в течение 14 дней без указания причин. Срок отказа истекает через 14 дней после даты, когда было совершено указанное приобретение.
Для осуществления права на отказ, вам необходимо сообщить нам (ЗАО «Гранит Айл» (“Granite Isle” UAB), Литовская Республика, LT-00001 Вильнюс, Пример, 1 (Example g. 1, LT-00001 Vilnius, the Republic of Lithuania), support@granite-isle.example) о вашем решении отказаться от приобретения, направив нам явное уведомление об этом (например, письмом по почте, факсу или электронной почте). Вы можете использовать форму отказа, указанную ниже, но это необязательно. Форма отказа:
- Кому: ЗАО «Гранит Айл» (“ Granite Isle ” UAB ), Литовская Республика, LT -00001 Вильнюс, Пример, 1 ( Example g. 1, LT-00001 Vilnius , the Republic of Lithuania ):
- Настоящим я уведомляю вас о своем намерении отказаться от следующего продукта: [УКАЗАТЬ ID ЗАКАЗА, ПРОДУКТ]
- Заказанного [УКАЗАТЬ ДАТУ] / полученного [УКАЗАТЬ ДАТУ]
- ФИО потребителя
- Адрес электронной почты потребителя
- Дата
Чтобы соблюсти срок отказа, вам необходимо связаться с нами до истечения указанного срока.
В случае надлежащего осуществления законного права на отказ, мы предоставим вам возмещение в разумные сроки, но никак не позже 14 дней со дня получения уведомления о вашем решении об отказе. «ГИ» будет использовать те же средства оплаты, с помощью которых мы получили платеж по соответствующей операции. Если теми же средствами возмещение, по каким-то причинам, невозможно, по получении письменных инструкций получателя платежа возмещение будет отправлено на указанный расчетный счет безналичным перечислением.
ВЫ НЕ ИМЕЕТЕ ПРАВА ОТКАЗАТЬСЯ ОТ СДЕЛКИ ИЛИ ПОЛУЧИТЬ ВОЗМЕЩЕНИЕ ПОСЛЕ ТОГО, КАК НАЧАЛОСЬ ПРЕДОСТАВЛЕНИЕ ЦИФРОВОГО КОНТЕНТА; С ЭТОГО МОМЕНТА СДЕЛКА СЧИТАЕТСЯ ИСПОЛНЕННОЙ. ВЫ СОГЛАШАЕТЕСЬ С ТЕМ, ЧТО ПОЛУЧЕНИЕ ЦИФРОВОГО КОНТЕНТА НАЧИНАЕТСЯ В МОМЕНТ ОТРАЖЕНИЯ ЦИФРОВОГО КОНТЕНТА (НАПРИМЕР, ВИРТУАЛЬНОГО ПРЕДМЕТА) В ВАШЕЙ УЧЕТНОЙ ЗАПИСИ ИЛИ ИНВЕНТАРЕ ИЛИ ИНЫМ ОБРАЗОМ ТАК, ЧТО ОН СТАНОВИТСЯ ДОСТУПНЫМ ДЛЯ СКАЧИВАНИЯ ИЛИ ИСПОЛЬЗОВАНИЯ.
Раздел 5. Правила допустимого использования
Правила ПК . Не разрешается предоставлять ПК, (i) являющийся оскорбительным, незаконным, непристойным, дискредитирующим, клеветническим, угрожающим, неправомочным, неуместным, порнографическим, унизительным или иным образом незаконным или нарушающим любой закон; (ii) являющийся мошенническим или представляющий собой ложные заверения; (iii) защищенный любыми действующими законами об авторском праве, являющийся коммерческой тайной или иным образом нарушающий права на защиту персональных данных, имущественные права или любые иные права любого лица; (iv) являющийся рекламой или предложением компаний, фондов, продуктов или услуг; а также (v) позволяющий выдать себя за другого человека или нарушить неприкосновенность частной жизни любого третьего лица. Мы оставляем за собой право (но не обязаны) решать, соответствует ли настоящим Условиям любой ПК, используемый вами, и мы, по собственному усмотрению, можем удалить такой ПК, приостановить и/или расторгнуть соглашение с соответствующим Пользователем.
«ГИ» не обязана и не может заранее модерировать ПК и не гарантирует точность, качество и техническое состояние любого ПК, сообщаемого посредством Услуги. Пользуясь Услугами, вы признаете, что вам может встретиться материал, который вы можете счесть оскорбительным или предосудительным.
Правила каналов связи . Услуги могут предоставлять каналы связи, такие как форумы, сообщества или чаты, предназначенные для общения. «ГИ» не обязана следить за этими каналами связи, но может это делать и оставляет за собой право просматривать материалы, публикуемые на каналах связи, а также удалять любые материалы в любое время, с уведомлением или без такового, по любой причине, по собственному усмотрению. «ГИ» также может приостановить или запретить вам доступ к любым каналам в любое время, не уведомляя об этом, по любой причине, включая, в том числе, жалобы других Пользователей на использование вами ненормативной лексики или публикацию материалов, содержащих угрозы или оскорбления. Вы признаете, что чаты, посты или материалы, опубликованные пользователями на каналах, не поддерживаются и не контролируются компанией «ГИ»; и не стоит считать, что такие сообщения были просмотрены или одобрены ею. Ни при каких обстоятельствах «ГИ» не несет ответственности за любую деятельность на публичных каналах связи; не ожидайте сохранения конфиденциальности относительно вашего пользования каналами связи. «ГИ» не несет ответственности за информацию, которой вы делитесь по каналам связи.
Игровые правила . Вы даете согласие использовать Услуги законным образом и соблюдать условия использования. С учетом вышесказанного и в качестве примера, а не ограничения, вы соглашаетесь не использовать Услуги, чтобы:
· публиковать, выкладывать, передавать или иным образом распространять информацию, являющуюся непристойной, неприличной, вульгарной, носящую непристойный, неприличный, порнографический, сексуальный характер или вызывающую неодобрение по иным причинам;
· порочить, клеветать, высмеивать, осмеивать, преследовать, угрожать, подвергать нападкам, запугивать или оскорблять любого человека по личным, расовым, этническим соображениям или, по обоснованному мнению такого лица, вести себя грубо или неприемлемо;
· выкладывать или передавать (или пытаться выложить или передать) файлы, содержащие вирусы, троянских коней, червей, программы с отсрочкой действия, программы-имитаторы, поврежденные файлы или данные или любое иное аналогичное программное обеспечение, которое может помешать функционированию Услуг или работе компьютеров других пользователей;
· нарушать договорные, личные права, права интеллектуальной собственности или иные права любой стороны, включая использование, выкладывание, передачу, распространение или иное предоставление любой информации посредством Услуг любым образом, который нарушает авторское право, торговый знак, патент, коммерческую тайну или иное право любой стороны (включая права на неприкосновенность частной жизни и публичное использование);
· пытаться получить пароли или иную частную информацию у других лиц;
· ненадлежащим образом использовать каналы поддержки или кнопки для подачи жалоб, отправляя компании «ГИ» ложные отчеты;
· разрабатывать, распространять или публично информировать других пользователей о ботах, макросах или иных программах или приложениях, эксплуатирующих непредусмотренные преимущества;
· использовать, распространять информацию или публично уведомлять других лиц об ошибке, недоработке или программной ошибке Игры, которая(-ый) дает непредусмотренное преимущество;
· пытаться мешать любым передачам информации на серверы или с серверов «ГИ» или группы компаний «Гранит Айл» («Granite Isle Group»), пытаться расшифровать, взломать или повредить любым образом передаваемую информацию;
· использовать Услуги полностью или частично для оказания внутриигровых услуг, таких как услуги по «прокачке», сбору предметов, в обмен на любое вознаграждение;
· передавать запрещенные сообщения через Услуги, включая нежелательную почту, «письма счастья», спам и любые материалы, которые способствуют распространению вредоносных, шпионских программ и загружаемых элементов;
· вести любую мошенническую/нелегальную деятельность, которая может привести к ложным пополнениям баланса в Услугах, например, получению преимуществ и/или Виртуальных предметов без фактического совершения платежей;
· передавать, предоставлять или иным образом продвигать или поддерживать недокументированные возможности, непредусмотренные преимущества, программы для их эксплуатирования, вредоносные программы, вирусы или любой иной компьютерный код, файлы или программы, которые модифицируют, ухудшают, блокируют, разрушают, препятствуют, изменяют или ограничивают функциональность Игр полностью или частично, контролируют любое программное обеспечение, компьютерное или телекоммуникационное оборудование или мешают беспрепятственному использованию наших Игр любым пользователем (или предназначены для этого);
· осуществлять любую мошенническую/незаконную деятельность, которая может привести к изменению характеристик и параметров Услуг полностью или частично, включая восстановление использованных преимуществ и/или получение дополнительных преимуществ, включая преимущества, которые могут быть получены без совершения платежей;
· создавать аккаунт Пользователя автоматическими средствами или обманно, создавать более одного аккаунта на устройство или использовать аккаунт(-ы) другого(-их) Пользователя(-ей) с любой целью, в том числе, чтобы обойти временное отстранение или бан;
· использовать любые изменения времени (например, изменение часовых поясов на вашем устройстве, другое изменение времени на устройстве на 2 дня и более), которые могут привести к получению дополнительных преимуществ в Играх или продлению срока действия преимуществ;
· нарушать любые действующие нормативные и законодательные акты или способствовать любой незаконной деятельности или поощрять ее, включая, в том числе, взлом, создание программ для взлома или распространение нелицензированного программного обеспечения, программ для взлома и средств использования недокументированных возможностей Игр.
Если вы заметите любое подозрительное неправомерное действие в отношении Услуг или их несанкционированное использование, пожалуйста, сообщите об этом по электронной почте: support@granite-isle.example.
Правила присваивания имен . Пользовательские имена, названия кланов и прочие используемые или создаваемые вами внутриигровые предметы или общества, название которым дает Пользователь, не должны:
· быть непристойными, вульгарными, сексуально откровенными, оскорбительными, угрожающими, намекающими на сексуальные действия, быть неуместно связанными с анатомией человека или функциями организма;
· рекламировать наркотики, быть богохульными, поддерживать антигейские настроения, быть дискриминационными по этническому, расовому или половому признаку или отражать существующие в реальном мире враждебные настроения по отношению к какой-то конкретной национальности, расе или религии; в названиях ни при каких обстоятельствах не должна присутствовать информация о своей сексуальной ориентации или сексуальной ориентации других пользователей;
· нарушать любое действующее законодательство;
· нарушать права интеллектуальной собственности третьих лиц и/или ГИ;
· призывать к экстремистской или террористической деятельности, оправдывать такие действия или извещать о нуждах экстремистских и террористических организаций, групп и лиц;
· содержать информацию, дискредитирующую или оскорбляющую государственных служащих и/или любой государственный символ;
· содержать серийные номера для коммерческого программного обеспечения, логины, пароли и прочие средства для получения несанкционированного доступа к платным ресурсам в интернете;
· содержать утверждения или данные, разглашающие сведения, которые могут являться государственной или служебной тайной или иной конфиденциальной информацией;
· содержать угрозы, грубые и клеветнические выражения и предложения, идущие вразрез с общепризнанными нормами морали, и неправомерно использовать личную информацию третьих лиц (включая, в том числе, упоминание любых адресов и телефонных номеров или иной контактной информации без согласия третьего лица);
· состоять только из цифр, быть названиями географических объектов, политических партий, известными титулами и именами;
· отражать, прославлять или имитировать любую группу или организацию реального мира, исторические события, спортивную команду, террористическую группу, криминальные элементы, дискриминирующие организации, прочие сообщества, имеющие негативную коннотацию или связь с преступлениями против человечества, фактами дискриминации или сегрегации по национальному, половому или религиозному признаку, или их лидеров и ключевых фигур (включая использование названий реальных военных, политических или религиозных групп, религиозных деятелей);
· использовать имя персонажа другого игрока, чтобы ложно представляться им или ей.
«ГИ» оставляет за собой право, по собственному усмотрению, изменять, отказывать в регистрации пользовательских имен, названий кланов, описаний и иных внутриигровых названий без предоставления объяснений, приостанавливать предоставление Услуг и/или расторгнуть настоящее Соглашение в случае нарушений вышеприведенных правил или по иным причинам. Возможно, эти правила не описывают все неприемлемые и неразрешенные названия. «ГИ» оставляет за собой право отклонить любое название, если компания, по собственному усмотрению, решит, что оно неприлично, непристойно, оскорбительно или иным образом нарушает наши правила присваивания имен или Условия. «ГИ» оставляет за собой право проверять названия в каждом отдельном случае и предпринимать такие действия, которые посчитает необходимыми. Если вы заметите название, которое, по вашему мнению, нарушает наши правила присваивания имен, пожалуйста, сообщите об этом на: support@granite-isle.example.
Раздел 6. Расторжение и аннулирование соглашения
Соглашение между «ГИ» и Пользователем заключается на неопределенный срок. Каждая сторона может в любое время расторгнуть соглашение, направив уведомление (письменно по почте или электронной почте) за 14 дней до такого расторжения. Вы также можете расторгнуть соглашение с нами немедленно, удалив Игру с вашего устройства или из приложений вашей социальной сети. Ваш внутриигровой прогресс и другие данные, касающиеся Игры, будут удалены.
Каждая сторона может расторгнуть соглашение по обоснованным основаниям без отправки уведомления. Таким основанием являются существенные нарушения настоящих Условий. Если Пользователь не выполняет или «ГИ» имеет серьезные основания полагать, что он/она не выполняет любые положения настоящих Условий, «ГИ» может, без уведомления: (i) расторгнуть соглашение с Пользователем и удалить его/ее данные; при этом Пользователь несет ответственность по уплате всех сумм, полагающихся к оплате в соответствии с его/ее лицевым счетом, до даты расторжения соглашения; и/или (ii) прекратить доступ Пользователя к Услугам (или их части).
«ГИ» оставляет за собой право в любое время изменять, приостанавливать или прекращать действие Услуг (или их части), и «ГИ» не несет ответственности перед Пользователем или третьей стороной в случае осуществления этих прав.
Раздел 7. Использование технических данных
Вы согласны с тем, что «ГИ» может собирать и использовать технические данные и сопутствующую информацию, включая, в том числе, техническую информацию о вашем устройстве, системе, приложениях и внешнем оборудовании, которая периодически собирается для улучшения предоставляемых обновлений программного обеспечения, поддержки продукта и прочих услуг для вас, связанных с Играми (при наличии таковых). «ГИ» может использовать эту информацию для улучшения своих продуктов или предоставления вам Услуг при условии, что такая информация не идентифицирует вас лично.
На информацию, полученную от Пользователя, распространяются действующие политики конфиденциальности используемых социальных сетей или магазинов приложений. Пользуясь Услугами, вы, возможно, дадите разрешение социальной сети или магазину приложений на передачу «ГИ» вашего электронного адреса и иной личной информации. Мы придерживаемся принципа уважения вашей личной жизни и соблюдения конфиденциальности персональных данных. Мы будем обрабатывать их в соответствии с нашей Политикой конфиденциальности. Пожалуйста, внимательно ознакомьтесь с ней перед тем, как начать пользоваться нашими Услугами.
Раздел 8. Отказ от обязательств и ограничение ответственности
НАСКОЛЬКО ЭТО РАЗРЕШЕНО ЗАКОНОМ: УСЛУГИ ПОСТАВЛЯЮТСЯ КАК ЕСТЬ (“AS IS”) И ИСПОЛЬЗУЮТСЯ ВАМИ НА ВАШ СОБСТВЕННЫЙ РИСК БЕЗ ПРЕДОСТАВЛЕНИЯ КАКИХ-ЛИБО ГАРАНТИЙ. «ГИ» БУДЕТ ПРЕДОСТАВЛЯТЬ УСЛУГИ С РАЗУМНОЙ ОСМОТРИТЕЛЬНОСТЬЮ, НО НЕ СОВЕРШАЕТ НИКАКИХ ГАРАНТИЙ И ЗАВЕРЕНИЙ КАСАТЕЛЬНО УСЛУГ И, В ЧАСТНОСТИ, НЕ ГАРАНТИРУЕТ, НЕ ЗАЯВЛЯЕТ И НЕ УТВЕРЖДАЕТ И ОТКРЫТО ОТКАЗЫВАЕТСЯ ОТ ЛЮБЫХ ГАРАНТИЙ, ВЫРАЖЕННЫХ, ПОДРАЗУМЕВАЕМЫХ ИЛИ НОРМАТИВНЫХ, В ОТНОШЕНИИ УСЛУГ, В ТОМ ЧИСЛЕ, ГАРАНТИЙ ИЛИ УСЛОВИЙ КАЧЕСТВА, РАБОТЫ, НЕНАРУШЕНИЯ ПРАВ ИНТЕЛЛЕКТУАЛЬНОЙ СОБСТВЕННОСТИ, КОММЕРЧЕСКОЙ ПРИГОДНОСТИ ИЛИ СООТВЕТСТВИЯ ОПРЕДЕЛЕННЫМ ЦЕЛЯМ. «ГИ» ТАКЖЕ НЕ ЗАЯВЛЯЕТ И НЕ ГАРАНТИРУЕТ ТОГО, ЧТО УСЛУГИ ВСЕГДА БУДУТ ДЕЙСТВИТЕЛЬНЫМИ, ДОСТУПНЫМИ, НЕПРЕРЫВНЫМИ, СВОЕВРЕМЕННЫМИ, БЕЗОПАСНЫМИ, ТОЧНЫМИ, ПОЛНЫМИ И БЕЗОШИБОЧНЫМИ ИЛИ БУДУТ ДЕЙСТВОВАТЬ БЕЗ ПОТЕРИ ПАКЕТОВ ИНФОРМАЦИИ.
«ГИ» не предоставляет никаких гарантий или заявлений относительно точности или полноты содержания Услуг и содержания любых сайтов, связанных с Услугами; «ГИ» не несет никакой ответственности за (i) любые ошибки или неточности контента, (ii) любой несанкционированный доступ к нашим Услугам и/или любой информации, содержащихся в них, (iii) любую приостановку или прекращение передачи данных от или в наши Услуги, (iv) любые программные недоработки, вирусы, троянские кони или иное подобное программное обеспечение, которое может передаваться в или через Услуги третьей стороной и/или (v) любые ошибки или недочеты в любом содержании или любой ущерб или убытки, понесенные вследствие использования любого опубликованного, отправленного по электронной почте, переданного или иным образом доступного через Услуги контента.
Ни при каких условиях «ГИ», ее дочерние, аффилированные компании, директоры, должностные лица, агенты, подрядчики, партнеры и сотрудники не несут ответственностью перед вами или третьей стороной за фактические, прямые, непрямые, случайные, штрафные или косвенные убытки любого рода, включая упущенную выгоду или данные, утраченные вследствие использования Услуг или материалов, доступных или скаченных через Услуги, основанных на гарантиях, соглашении, нормах деликтного права или иной теории права, независимо от того, была ли «ГИ» уведомлена о возможности возникновения таких убытков. Данное ограничение ответственности применяется в полном объеме, разрешенном законом применимой юрисдикции. Вы также даете отдельное согласие на том, что «ГИ» не несет ответственности за ПК или за клеветническое, оскорбительное или незаконное поведение третьих лиц и риск ущерба или убытков от такого поведения лежит исключительно на вас.
Настоящие Правила никоим образом не исключают ответственность за убытки, понесенные вследствие намеренной ошибки или грубой небрежности. Настоящие Правила не исключают и не ограничивают ответственность за ухудшение здоровья, угрозу жизни или моральный ущерб, нанесенный Пользователю.
Вы соглашаетесь возместить ущерб и обезопасить «ГИ» и каждую дочернюю или аффилированную компанию «ГИ», директоров, должностных лиц, агентов, подрядчиков, партнеров и сотрудников от любых убытков, обязательств, исков, требований, ущерба, затрат и расходов, включая разумное вознаграждение адвоката, возникшие из или в связи с (i) использованием вами Услуг в нарушение любых Правил; (ii) нарушением вами любого права третьей стороны, в том числе, имущественного права или права на личную жизнь; (iii) любой ПК, который вы передаете через Услуги.
Если вследствие обстоятельств непреодолимой силы мы не можем предоставить вам Услуги, это не будет считаться нарушением любых обязательств перед вами в соответствии с настоящими Правилами.
Раздел 9. Применимое право
Настоящие Условия и все отношения между «ГИ» и Пользователем, возникающие на их основании, регулируются законодательством Литвы, за исключением Конвенции Организации Объединенных Наций о договорах международной купли-продажи товаров и без учета принципов коллизионного права. Если на дату заключения соглашения между «ГИ» и Пользователем, место постоянного проживания последнего расположено в другой стране в пределах Европейского союза, императивные нормы права указанной страны остаются применимыми.
Раздел 10. Общие положения
Настоящие Правила составляют полный объем соглашений между вами и «ГИ» в отношении использования вами Услуг.
Вы не можете переуступать настоящие Правила или любые права или обязанности, указанные в них. «ГИ» может, без предварительного уведомления, переуступить настоящие Правила или любые права или обязанности, указанные в них, третьей стороне.
Недействительность или неприменимость любого положения настоящих Правил не влияет на действительность и применимость остальных положений.
Невозможность или задержка в осуществлении «ГИ» своего права или средства правовой защиты, предусмотренных настоящими Правилами или применимым законодательством, не являются отказом «ГИ» от осуществления такого права или средства защиты.
ВЫ ПРИЗНАЕТЕ И СОГЛАШАЕТЕСЬ С ТЕМ, ЧТО ВЫ ПРОЧЛИ НАСТОЯЩИЕ УСЛОВИЯ И ПОНИМАЕТЕ ВЕСЬ ОБЪЕМ УКАЗАННЫХ В НИХ ПРАВ, ОБЯЗАТЕЛЬСТВ, УСЛОВИЙ. НАЖИМАЯ КНОПКУ «ПРИНИМАЮ» И/ИЛИ ПРОДОЛЖАЯ ИСПОЛЬЗОВАТЬ УСЛУГИ, ВЫ СОГЛАШАЕТЕСЬ БЫТЬ СВЯЗАННЫМИ НАСТОЯЩИМИ УСЛОВИЯМИ И ПРЕДОСТАВЛЯЕТЕ «ГИ» ПРАВА, УКАЗАННЫЕ В НАСТОЯЩИХ УСЛОВИЯХ.";
                }
            // Any key other than the two long texts lands here. That includes the two title keys,
            // every unknown key, and a null key.
            default:
                // Switching on the same key again separates the two short titles from every other
                // key. Keys matching no title leave this inner switch and reach the break below.
                switch (strKey)
                {
                    // The title for the terms text is localized only for LT and RU, which mirrors
                    // the body texts. A screen showing both therefore uses the same language for
                    // the title and the body.
                    case "TermsOfServiceTitle":
                        // The locale is read here as well, so the title and a body fetched in the
                        // same frame agree as long as the locale has not changed between the two
                        // calls.
                        switch (Global.Helper.GetCurrentGameLocale())
                        {
                            // Lithuanian title for the terms of service.
                            case EGameLocale.LT:
                                return "Paslaugų teikimo sąlygos";
                            // Russian title for the terms of service.
                            case EGameLocale.RU:
                                return "Правила Сервиса";
                            // Every locale other than LT and RU, including FR, IT, DE and ES, gets
                            // the English title.
                            default:
                                return "Terms of Service";
                        }
                    // The privacy policy title, paired with the PrivacyPolicyInfo body and
                    // following the same language rule.
                    case "PrivacyPolicyTitle":
                        // The locale is read at call time, so the title follows the current game
                        // setting.
                        switch (Global.Helper.GetCurrentGameLocale())
                        {
                            // Lithuanian title for the privacy policy.
                            case EGameLocale.LT:
                                return "Privatumo politika";
                            // Russian title for the privacy policy.
                            case EGameLocale.RU:
                                return "Политика Конфиденциальности";
                            // English title, used for all locales without a specific case above.
                            default:
                                return "Privacy Policy";
                        }
                }
                // This is reached only for keys matching none of the four special keys, such as an
                // ordinary table key passed here by mistake. The break ends the outer switch, and
                // the method returns an empty string.
                break;
        }

        // This is the same value as the string.Empty returned by GetText, so both lookup methods
        // give callers a non-null empty result for unknown keys. A caller cannot tell an unknown
        // key from an empty text by the return value alone.
        return "";
    }

    /// <summary>
    /// Formatting happens before token replacement, so a token in the format string and a token
    /// inside an argument's text are both expanded. For example, format "Cost: {0}[G]" with arg0 =
    /// 120 becomes "Cost: 120[G]", and then "Cost: 120" followed by GoldEnabledSpecialCharacter.
    /// </summary>
    public static string FormatAndReplaceSpecialCharacters(string strFormat, object arg0)
    {
        // string.Format throws FormatException if the format refers to a missing argument. For
        // example, "{1}" with only arg0 fails here, before any replacement is done. A null
        // argument formats as an empty string.
        string strFormattedMessage = string.Format(strFormat, arg0);
        return ReplaceSpecialCharacters(strFormattedMessage);
    }

    /// <summary>
    /// Calls with exactly two arguments bind to this overload rather than the params version. The
    /// C# overload rules prefer the fixed-parameter form, so no argument array is built for these
    /// calls.
    /// </summary>
    public static string FormatAndReplaceSpecialCharacters(string strFormat, object arg0, object arg1)
    {
        // Both arguments are formatted before token expansion. An argument whose text contains a
        // token such as "[d]" therefore comes out as DiamondDisabledSpecialCharacter in the
        // result.
        string strFormattedMessage = string.Format(strFormat, arg0, arg1);
        return ReplaceSpecialCharacters(strFormattedMessage);
    }

    /// <summary>
    /// The three-argument fixed overload. Calls with four or more arguments go to the params
    /// version below instead.
    /// </summary>
    public static string FormatAndReplaceSpecialCharacters(string strFormat, object arg0, object arg1, object arg2)
    {
        // The same sequence as the smaller overloads: format first, then replace the four bracket
        // tokens across the whole result.
        string strFormattedMessage = string.Format(strFormat, arg0, arg1, arg2);
        return ReplaceSpecialCharacters(strFormattedMessage);
    }

    /// <summary>
    /// Handles any number of arguments, and also a caller passing an object[] directly, which C#
    /// binds as the argument array itself rather than as a single argument.
    /// </summary>
    public static string FormatAndReplaceSpecialCharacters(string strFormat, params object[] args)
    {
        // string.Format throws ArgumentNullException when the format string is null, so every
        // overload here requires a non-null format.
        string strFormattedMessage = string.Format(strFormat, args);
        return ReplaceSpecialCharacters(strFormattedMessage);
    }

    /// <summary>
    /// This is the only place bracket tokens are turned into marker characters. The constructor
    /// calls it for every stored translation, and each formatting overload calls it after
    /// formatting. Uppercase tokens map to the "Enabled" constants and lowercase tokens to the
    /// "Disabled" constants. A null input throws NullReferenceException at the first Replace.
    /// </summary>
    public static string ReplaceSpecialCharacters(string strInitialString)
    {
        // String.Replace with string arguments matches ordinally and case-sensitively, so "[G]"
        // and "[g]" are separate tokens and are never confused. The four tokens do not overlap,
        // and the single replacement characters cannot form a new token, so the order of the four
        // Replace calls does not change the result. For example, "5[G] 2[g]" becomes 5, the gold
        // enabled character, a space, 2, and the gold disabled character.
        strInitialString = strInitialString.Replace("[G]", GoldEnabledSpecialCharacter.ToString());
        // Diamond tokens are handled in the same way as gold tokens. Every occurrence is replaced,
        // not only the first, so "[D][D]" yields two marker characters.
        strInitialString = strInitialString.Replace("[D]", DiamondEnabledSpecialCharacter.ToString());
        // The lowercase form selects the disabled marker. A malformed token such as "[G" or "G]"
        // is left untouched in the text.
        strInitialString = strInitialString.Replace("[g]", GoldDisabledSpecialCharacter.ToString());
        // This is the last token; any other bracketed text passes through unchanged.
        strInitialString = strInitialString.Replace("[d]", DiamondDisabledSpecialCharacter.ToString());

        // Strings are immutable, so the caller's original string is unchanged. Only this returned
        // value carries the replacements.
        return strInitialString;
    }

    /// <summary>
    /// Recognizes the marker characters that ReplaceSpecialCharacters produces from "[G]" and
    /// "[D]". This lets text-handling code spot those markers inside a string one character at a
    /// time.
    /// </summary>
    public static bool IsGoldOrDiamondSpecialCharacter(char ch)
    {
        // Only the two enabled markers count. The disabled markers produced from "[g]" and "[d]"
        // return false, as does every ordinary character.
        return (ch == GoldEnabledSpecialCharacter || ch == DiamondEnabledSpecialCharacter);
    }

    /// <summary>
    /// These four constants are private, so within this class the only ways to produce them are
    /// ReplaceSpecialCharacters and any text that already contains these characters literally. All
    /// four are distinct, which keeps the enabled and disabled forms of each currency apart.
    /// </summary>
    private const char GoldDisabledSpecialCharacter = 'Ϥ';
    /// <summary>
    /// This is the disabled diamond marker. It is distinct from the enabled diamond marker, which
    /// is the form IsGoldOrDiamondSpecialCharacter tests for.
    /// </summary>
    private const char DiamondDisabledSpecialCharacter = 'ϥ';
    /// <summary>
    /// This is the enabled gold marker. It is one of the two characters for which
    /// IsGoldOrDiamondSpecialCharacter returns true.
    /// </summary>
    private const char GoldEnabledSpecialCharacter = 'Ϧ';
    /// <summary>
    /// This is the enabled diamond marker, the other character matched by
    /// IsGoldOrDiamondSpecialCharacter. Because it is a const char, its value is fixed when the
    /// code is compiled.
    /// </summary>
    private const char DiamondEnabledSpecialCharacter = 'ϧ';
}
