/*
 * Script helpers loaded before the page scripts (question page, theory, video player).
 * $(fn) / $(document).ready(fn) run fn once the page is loaded; $(selector) gives the matching
 * elements with click(fn), on(event, fn), each(fn), html(value) and css(name, value).
 */
(function (window, document) {
    function Elemente(elemente) {
        this.elemente = elemente;
        this.length = elemente.length;
    }

    Elemente.prototype.each = function (fn) {
        for (var i = 0; i < this.elemente.length; i++) {
            fn.call(this.elemente[i], i, this.elemente[i]);
        }
        return this;
    };

    Elemente.prototype.on = function (ereignis, fn) {
        return this.each(function () { this.addEventListener(ereignis, fn); });
    };

    Elemente.prototype.click = function (fn) {
        return this.on('click', fn);
    };

    Elemente.prototype.ready = function (fn) {
        if (document.readyState === 'loading') {
            document.addEventListener('DOMContentLoaded', fn);
        } else {
            fn();
        }
        return this;
    };

    Elemente.prototype.html = function (wert) {
        if (wert === undefined) {
            return this.elemente.length > 0 ? this.elemente[0].innerHTML : undefined;
        }
        return this.each(function () { this.innerHTML = wert; });
    };

    Elemente.prototype.css = function (name, wert) {
        return this.each(function () { this.style[name] = wert; });
    };

    window.$ = function (auswahl) {
        if (typeof auswahl === 'function') {
            return new Elemente([]).ready(auswahl);
        }
        if (typeof auswahl === 'string') {
            return new Elemente(Array.prototype.slice.call(document.querySelectorAll(auswahl)));
        }
        return new Elemente(auswahl ? [auswahl] : []);
    };
})(window, document);
