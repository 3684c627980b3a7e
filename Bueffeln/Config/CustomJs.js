/*
 * Question page (FrageHtmlConstruction). Every action goes to the app as
 * invokeCSCode(action, frageId + '_' + data); FrageView hands data to the FrageViewModel command
 * registered under that action name. The page holds the current card in .ebene1, the next one in
 * .ebene2 and the one before in .ebene3; the app fills them through changeDivContent.
 * The data of saveUserInputAction / resolveAction per type (FrageStateResolver_*):
 *   multiplechoice   "antwortId;antwortId;"
 *   freitext         the text (sent with selectResult)
 *   input            "gapIndex♠text♦gapIndex♠text"
 *   select           "setId♠correct♠chosenNr♦..." ("undefined" when nothing is chosen)
 *   zuordnung        "antwortNr♠correct♠chosen♦..." ("undefined" when nothing is chosen)
 *   textSequenz      "antwortId;antwortId;..." in the order shown
 *   imageSelection / multiImageSelection   "true|antwortId" / "false|antwortId" per tap
 *   imageSwipe       "-" then "antwortId#sectionIndex#antwortIndex" per placed picture
 *   swipePool        "add:antwortId" / "remove:antwortId" per tap
 *   swipePoolLetters "add:X" / "remove" per tap
 */

function invokeCSCode(action, data) {
    try {
        invokeCSharpAction(action, data);
    } catch (err) { }
}

function alle(wurzel, auswahl) {
    return wurzel ? Array.prototype.slice.call(wurzel.querySelectorAll(auswahl)) : [];
}

function karte(ebene) {
    return document.querySelector('#contentDiv > .ebene' + ebene);
}

function karteVon(element) {
    while (element && !(element.classList && element.classList.contains('karte'))) {
        element = element.parentNode;
    }
    return element || karte(1);
}

function feld(karteElement, name) {
    var f = karteElement ? karteElement.querySelector("input[name='" + name + "']") : null;
    return f ? f.value : '';
}

/* open: input can still change; selected: a free text waits to be judged; closed: graded. */
function istOffen(karteElement) {
    return !!karteElement && feld(karteElement, 'FrageState') === 'open';
}

function senden(action, element, data) {
    invokeCSCode(action, feld(karteVon(element), 'FrageId') + '_' + (data === undefined ? '' : data));
}

/* The learner's whole input of a card; the types whose input is sent per tap give ''. */
function eingabe(k) {
    switch (feld(k, 'FrageTyp')) {
        case 'multiplechoice':
            return alle(k, '.multipleChoiceAntwortCheckboxImage, .CheckImage').filter(function (e) {
                return e.style.visibility === 'visible';
            }).map(function (e) { return e.id + ';'; }).join('');
        case 'freitext':
            var text = k.querySelector('textarea');
            return text ? text.value : '';
        case 'input':
            return alle(k, '.inputField').map(function (e) {
                return e.getAttribute('fieldid') + '♠' + e.value;
            }).join('♦');
        case 'select':
        case 'zuordnung':
            return alle(k, '.dropdown').map(function (e) {
                return (e.getAttribute('setid') || e.getAttribute('frageid')) + '♠' + e.getAttribute('correct') + '♠' + (e.getAttribute('gewaehlt') || 'undefined');
            }).join('♦');
        case 'textSequenz':
            return alle(k, '.textSequenzItem').map(function (e) { return e.getAttribute('antwortid'); }).join(';');
        default:
            return '';
    }
}

/* Called by the app before it changes the question; it always answers. */
function saveUserInput() {
    var k = karte(1);
    senden('saveUserInputAction', k, k ? eingabe(k) : '');
}

function resolve() {
    var k = karte(1);
    if (!istOffen(k)) {
        return;
    }
    var daten = eingabe(k);
    // The sorting and per-tap types grade what was saved before.
    senden('saveUserInputAction', k, daten);
    senden('resolveAction', k, daten);
}

function selectResult() {
    var k = karte(1);
    senden('selectResult', k, eingabe(k));
}

/* ---- turning the cards ------------------------------------------------------------------ */

var weiterOffen = false;

function setEbene(element, ebene) {
    element.className = element.className.replace(/\bebene(\d|Alt)\b/, 'ebene' + ebene);
}

/* Going forward the app writes the card after the next one into .ebene3; that card then moves
   to the right and the card just left becomes the one before. */
function weiterAbschliessen() {
    if (!weiterOffen) {
        return;
    }
    weiterOffen = false;
    var rechts = karte(3);
    var links = document.querySelector('#contentDiv > .ebeneAlt');
    if (rechts) {
        setEbene(rechts, 2);
    }
    if (links) {
        setEbene(links, 3);
    }
}

function naechsteFrage() {
    weiterAbschliessen();
    var aktuell = karte(1);
    var naechste = karte(2);
    if (!naechste || naechste.innerHTML.trim() === '') {
        senden('showLetzteFrageHinweis', aktuell);
        return;
    }
    var id = feld(aktuell, 'FrageId');
    setEbene(naechste, 1);
    setEbene(aktuell, 'Alt');
    weiterOffen = true;
    invokeCSCode('nextFrage', id + '_');
}

function frageBefore() {
    weiterAbschliessen();
    var aktuell = karte(1);
    var vorher = karte(3);
    var naechste = karte(2);
    if (!vorher || vorher.innerHTML.trim() === '') {
        return;
    }
    var id = feld(aktuell, 'FrageId');
    setEbene(vorher, 1);
    setEbene(aktuell, 2);
    if (naechste) {
        naechste.innerHTML = '';
        setEbene(naechste, 3);
    }
    invokeCSCode('frageBefore', id + '_');
}

function callWeiterButton() {
    if (istOffen(karte(1))) {
        saveUserInput();
    }
    naechsteFrage();
}

function swipeleft(manuell) {
    callWeiterButton();
}

function swiperight(manuell) {
    frageBefore();
}

function changeDivContent(auswahl, html) {
    var element = document.querySelector(auswahl);
    if (!element) {
        return;
    }
    element.innerHTML = html;
    if (weiterOffen && auswahl === '.ebene3') {
        weiterAbschliessen();
    }
    bildbereicheAnpassen(element);
}

function setDeviceHeight(hoehe) {
    document.documentElement.style.setProperty('--deviceHeight', hoehe + 'px');
}

/* ---- header, hints ------------------------------------------------------------------------ */

function animieren(element) {
    if (element && element.classList) {
        element.classList.add('angetippt');
        setTimeout(function () { element.classList.remove('angetippt'); }, 300);
    }
}

function hinweisButton() {
    senden('openHinweisBox', karte(1));
}

function antwortHinweisButton(antwortId) {
    senden('openAntwortHinweisBox', karte(1), antwortId);
}

function theorieAnzeigen() {
    senden('openTheorie', karte(1));
}

function fragenuebersicht() {
    senden('fragenuebersicht', karte(1));
}

function fragemerken() {
    var k = karte(1);
    var gemerkt = k.querySelector("input[name='FrageGemerkt']");
    var jetzt = !(gemerkt && gemerkt.value === 'true');
    if (gemerkt) {
        gemerkt.value = jetzt ? 'true' : 'false';
    }
    alle(k, '.fragemerkenicon').forEach(function (e) { e.style.visibility = jetzt ? 'hidden' : 'visible'; });
    alle(k, '.fragemerkeniconclicked').forEach(function (e) { e.style.visibility = jetzt ? 'visible' : 'hidden'; });
    senden('frageMerkenAction', k);
}

function fragemarkieren(element) {
    element.classList.toggle('markiert');
    senden('frageMarkierenAction', element);
}

function vollbild() {
    var k = karte(1);
    alle(document, '.vollbildicon, .vollbildiconclicked').forEach(function (e) {
        e.style.display = e.style.display === 'none' ? 'block' : 'none';
    });
    senden('vollbild', k);
}

function animateFehlerMeldenIconInvokeCSCode(element) {
    animieren(element);
    senden('fehlerMeldenAction', element);
}

function animateElementInvokeCSCode(element, action, data) {
    animieren(element);
    invokeCSCode(action, data);
}

/* ---- answers ------------------------------------------------------------------------------ */

function multiplechoice_answerClicked(ereignis) {
    var bild = typeof ereignis === 'string'
        ? document.getElementById(ereignis)
        : ereignis.currentTarget.querySelector('.multipleChoiceAntwortCheckboxImage');
    var k = karteVon(bild);
    if (!bild || !istOffen(k)) {
        return;
    }
    var an = bild.style.visibility !== 'visible';
    if (an && typeof multipleChoiceOnlyOneAnswerPossible !== 'undefined' && multipleChoiceOnlyOneAnswerPossible) {
        alle(k, '.multipleChoiceAntwortCheckboxImage, .CheckImage').forEach(function (e) { e.style.visibility = 'hidden'; });
    }
    bild.style.visibility = an ? 'visible' : 'hidden';
}

function resizeTextarea(textarea) {
    textarea.style.height = 'auto';
    textarea.style.height = textarea.scrollHeight + 'px';
}

function dropboxClick(ereignis) {
    var dropdown = ereignis.currentTarget;
    if (!istOffen(karteVon(dropdown))) {
        return;
    }
    var item = ereignis.target.closest ? ereignis.target.closest('.dropdown-item') : null;
    if (item && dropdown.contains(item)) {
        dropdown.setAttribute('gewaehlt', item.getAttribute('aswerid'));
        dropdown.querySelector('.dropdown-itemSelected').innerHTML = item.innerHTML;
        dropdown.classList.remove('open');
        return;
    }
    alle(document, '.dropdown.open').forEach(function (d) {
        if (d !== dropdown) {
            d.classList.remove('open');
        }
    });
    dropdown.classList.toggle('open');
}

function bildauswahl_clicked(element) {
    var k = karteVon(element);
    if (!istOffen(k)) {
        return;
    }
    var container = element.parentNode;
    var id = element.getAttribute('antwortid');
    var bereiche = alle(container, '[antwortid]');
    if (container.getAttribute('multi') === 'true') {
        // The order of the taps counts; taking one back moves the later ones up.
        var reihenfolge = bereiche.filter(function (e) { return e.classList.contains('selected'); })
            .sort(function (a, b) {
                return parseInt(a.querySelector('.bildauswahlNr').textContent || '0') - parseInt(b.querySelector('.bildauswahlNr').textContent || '0');
            }).map(function (e) { return e.getAttribute('antwortid'); });
        var an = reihenfolge.indexOf(id) < 0;
        if (an) {
            reihenfolge.push(id);
        } else {
            reihenfolge.splice(reihenfolge.indexOf(id), 1);
        }
        bereiche.forEach(function (e) {
            var position = reihenfolge.indexOf(e.getAttribute('antwortid'));
            e.classList.toggle('selected', position >= 0);
            e.querySelector('.bildauswahlNr').textContent = position >= 0 ? String(position + 1) : '';
        });
        senden('saveUserInputAction', k, (an ? 'true' : 'false') + '|' + id);
    } else {
        bereiche.forEach(function (e) { e.classList.toggle('selected', e === element); });
        senden('saveUserInputAction', k, 'true|' + id);
    }
}

/* Answer areas and drop sections are given in pixels of the picture's own size. */
function bildbereicheAnpassen(wurzel) {
    alle(wurzel, '.bildauswahlContainer.bereiche, .imageSwipeBase').forEach(function (container) {
        var bild = container.querySelector('img');
        if (!bild) {
            return;
        }
        var anpassen = function () {
            var faktor = bild.naturalWidth ? bild.clientWidth / bild.naturalWidth : 1;
            alle(container, '[left]').forEach(function (bereich) {
                ['left', 'top', 'width', 'height'].forEach(function (name) {
                    bereich.style[name] = (parseFloat(bereich.getAttribute(name)) * faktor) + 'px';
                });
            });
        };
        if (bild.complete) {
            anpassen();
        } else {
            bild.addEventListener('load', anpassen);
        }
    });
}

function imageSwipe_itemClicked(element) {
    var k = karteVon(element);
    if (!istOffen(k)) {
        return;
    }
    alle(k, '.imageSwipeItem').forEach(function (e) { e.classList.toggle('gewaehlt', e === element); });
}

function imageSwipe_dropClicked(bereich) {
    var k = karteVon(bereich);
    var item = k.querySelector('.imageSwipeItem.gewaehlt');
    if (!istOffen(k) || !item) {
        return;
    }
    var id = item.getAttribute('antwortid');
    alle(k, '.imageSwipeDrop img').forEach(function (bild) {
        if (bild.getAttribute('antwortid') === id) {
            bild.parentNode.innerHTML = '';
        }
    });
    bereich.innerHTML = '<img antwortid="' + id + '" src="' + item.getAttribute('src') + '" />';
    item.classList.remove('gewaehlt');
    imageSwipe_senden(k);
}

function imageSwipe_reset(button) {
    var k = karteVon(button);
    alle(k, '.imageSwipeDrop').forEach(function (bereich) { bereich.innerHTML = ''; });
    imageSwipe_senden(k);
}

/* Each placement is sent once: first all are cleared, then every placed picture follows. */
function imageSwipe_senden(k) {
    senden('saveUserInputAction', k, '-');
    alle(k, '.imageSwipeItem').forEach(function (e) { e.classList.remove('platziert'); });
    alle(k, '.imageSwipeDrop').forEach(function (bereich) {
        var bild = bereich.querySelector('img');
        bereich.classList.toggle('selected', !!bild);
        if (!bild) {
            return;
        }
        var item = k.querySelector(".imageSwipeItem[antwortid='" + bild.getAttribute('antwortid') + "']");
        item.classList.add('platziert');
        senden('saveUserInputAction', k, bild.getAttribute('antwortid') + '#' + bereich.getAttribute('dropindex') + '#' + item.getAttribute('antwortindex'));
    });
}

function textSequenz_move(button, richtung) {
    var item = button.closest('.textSequenzItem');
    var k = karteVon(item);
    if (!istOffen(k)) {
        return;
    }
    if (richtung < 0 && item.previousElementSibling) {
        item.parentNode.insertBefore(item, item.previousElementSibling);
    } else if (richtung > 0 && item.nextElementSibling) {
        item.parentNode.insertBefore(item.nextElementSibling, item);
    }
    senden('saveUserInputAction', k, eingabe(k));
}

function swipePool_clicked(element) {
    var k = karteVon(element);
    if (!istOffen(k)) {
        return;
    }
    var entfernen = element.parentNode.classList.contains('swipePoolAuswahl');
    k.querySelector(entfernen ? '.swipePoolPool' : '.swipePoolAuswahl').appendChild(element);
    element.classList.toggle('selected', !entfernen);
    element.classList.toggle('noAnswer', entfernen);
    senden('saveUserInputAction', k, (entfernen ? 'remove:' : 'add:') + element.getAttribute('antwortid'));
}

function swipePoolLetters_add(element) {
    var k = karteVon(element);
    if (!istOffen(k)) {
        return;
    }
    element.removeAttribute('onclick');
    k.querySelector('.swipePoolLettersWort').appendChild(element);
    senden('saveUserInputAction', k, 'add:' + element.getAttribute('letter'));
}

function swipePoolLetters_remove(button) {
    var k = karteVon(button);
    var letzter = k.querySelector('.swipePoolLettersWort').lastElementChild;
    if (!istOffen(k) || !letzter) {
        return;
    }
    letzter.setAttribute('onclick', 'swipePoolLetters_add(this);');
    k.querySelector('.swipePoolLettersPool').appendChild(letzter);
    senden('saveUserInputAction', k, 'remove');
}

/* ---- start -------------------------------------------------------------------------------- */

(function () {
    var startX = null;
    var startY = 0;
    document.addEventListener('touchstart', function (e) {
        startX = e.touches[0].clientX;
        startY = e.touches[0].clientY;
    });
    document.addEventListener('touchend', function (e) {
        if (startX === null || typeof allowSwipeNextFrage === 'undefined' || !allowSwipeNextFrage || !karte(1)) {
            return;
        }
        var dx = e.changedTouches[0].clientX - startX;
        var dy = e.changedTouches[0].clientY - startY;
        startX = null;
        if (Math.abs(dx) > 80 && Math.abs(dx) > 2 * Math.abs(dy)) {
            if (dx < 0) {
                swipeleft(false);
            } else {
                swiperight(false);
            }
        }
    });
    var start = function () {
        if (typeof initHeight !== 'undefined') {
            setDeviceHeight(initHeight);
        }
        bildbereicheAnpassen(document);
        invokeCSCode('pageLoadedAction', '');
    };
    if (document.readyState === 'loading') {
        document.addEventListener('DOMContentLoaded', start);
    } else {
        start();
    }
})();
