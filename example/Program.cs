using System;
using System.Globalization;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Starts at the main menu, then reads one command a line until standard input ends:
//   click OBJECT METHOD [ARG]   a tap on a button
//   wait SECONDS                lets frames run
//   show                        prints what the loaded scene shows
//   score N                     the run's score, which the board play would set
//   spawn PREFAB                puts the revive panel (Revive) or the score pop-up (ScoreBlock) on the canvas
Scenes.Start();
string line;
while ((line = Console.ReadLine()) != null) {
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (w.FirstOrDefault()) {
        case "click": Scenes.Click(w[1], w[2], w.Length > 3 ? w[3] : null); break;
        case "wait": Engine.Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
        case "score": LoadDataClassic.ClassicScore = int.Parse(w[1]); break;
        case "spawn": Scenes.Spawn(w[1]); break;
        case "show": Show(); break;
    }
}

static void Show() {
    Console.WriteLine($"scene {SceneManager.GetActiveScene().name}, banner {(BannerView.showing ? "up" : "down")}");
    foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects()) Print(root, 1);
}

// The board's slots X00..X99 show as ten rows: '#' full, 'B' bomb, '.' empty.
static void Print(GameObject g, int depth) {
    if (!g.activeSelf) return;
    if (g.name == "X00") {
        for (int row = 0; row < 10; row++)
            Console.WriteLine(new string(' ', 2 * depth) + "row " + row + " " + string.Concat(Enumerable.Range(0, 10).Select(c =>
                GameObject.Find("X" + row + c).tag switch { "FullSlot" => '#', "Bomb" => 'B', _ => '.' })));
    }
    if (g.name.Length == 3 && g.name[0] == 'X') return;
    string shown = g.name;
    if (g.transform.localScale.x != 1) shown += " scale " + g.transform.localScale;
    if (g.GetComponent<Text>() is Text text) shown += $" \"{text.text}\"";
    if (g.GetComponent<Image>()?.sprite is Sprite sprite) shown += " " + sprite.name;
    if (g.GetComponent<SpriteRenderer>() is SpriteRenderer r && r.material.color.a != 1) shown += " dimmed";
    Console.WriteLine(new string(' ', 2 * depth) + shown);
    for (int i = 0; i < g.transform.childCount; i++) Print(g.transform.GetChild(i).gameObject, depth + 1);
}
