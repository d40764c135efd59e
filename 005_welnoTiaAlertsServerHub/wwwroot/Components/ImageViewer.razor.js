// Starts (or restarts) cycling the Bootstrap carousel with the given element id.
export function startCarousel(id) {
    const element = document.getElementById(id);
    if (element && window.bootstrap) {
        window.bootstrap.Carousel.getOrCreateInstance(element, { interval: 600, wrap: true, pause: false, ride: 'carousel' }).cycle();
    }
}
