/*
 * Stand-in for jquery.thooClock, the jQuery analog clock plugin, which no registry here serves.
 * Only what AnalogClockControl's page calls: $(element).thooClock({ size, dialBackgroundColor })
 * draws a round clock face of that size on a canvas in the element and moves its hour, minute
 * and second hands to the local time every second.
 */
(function ($) {
    $.fn.thooClock = function (options) {
        var settings = $.extend({ size: 250, dialBackgroundColor: '#ffffff' }, options);

        return this.each(function () {
            var canvas = document.createElement('canvas');
            canvas.width = settings.size;
            canvas.height = settings.size;
            $(this).empty().append(canvas);
            var context = canvas.getContext('2d');
            var radius = settings.size / 2;

            function hand(turn, length, width) {
                var angle = turn * 2 * Math.PI;
                context.lineWidth = width;
                context.beginPath();
                context.moveTo(radius, radius);
                context.lineTo(radius + Math.sin(angle) * length, radius - Math.cos(angle) * length);
                context.stroke();
            }

            function draw() {
                var now = new Date();
                var seconds = now.getSeconds();
                var minutes = now.getMinutes() + seconds / 60;
                var hours = now.getHours() % 12 + minutes / 60;

                context.clearRect(0, 0, settings.size, settings.size);
                context.fillStyle = settings.dialBackgroundColor;
                context.strokeStyle = '#000000';
                context.lineCap = 'round';
                context.lineWidth = radius * 0.04;
                context.beginPath();
                context.arc(radius, radius, radius * 0.96, 0, 2 * Math.PI);
                context.fill();
                context.stroke();

                // One mark an hour, the longer at the quarters.
                for (var mark = 0; mark < 12; mark++) {
                    var angle = mark / 12 * 2 * Math.PI;
                    var inner = mark % 3 === 0 ? 0.75 : 0.82;
                    context.lineWidth = radius * (mark % 3 === 0 ? 0.04 : 0.02);
                    context.beginPath();
                    context.moveTo(radius + Math.sin(angle) * radius * inner, radius - Math.cos(angle) * radius * inner);
                    context.lineTo(radius + Math.sin(angle) * radius * 0.9, radius - Math.cos(angle) * radius * 0.9);
                    context.stroke();
                }

                hand(hours / 12, radius * 0.5, radius * 0.06);
                hand(minutes / 60, radius * 0.75, radius * 0.04);
                context.strokeStyle = '#cc0000';
                hand(seconds / 60, radius * 0.85, radius * 0.015);
            }

            draw();
            setInterval(draw, 1000);
        });
    };
})(jQuery);
